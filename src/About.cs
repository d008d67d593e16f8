/*
 * Fills the about screen's text meshes with localized strings, wires four link buttons and stacks
 * the layout elements vertically below the first one, all at Start. Each link press disables the
 * scroll camera and opens a SureExit confirmation window. The window's first callback re-enables
 * the camera, and its second opens a locale-chosen URL through OpenUrl. GetTextHeight replaces the
 * base scroll height with the vertical span of all text and sprite children of textContainer.
 */
using UnityEngine;
using System;

public class About : UIScrollableText
{
	/// <summary>
	/// Start indexes this array from 0 to 13, so it must hold at least fourteen entries in that
	/// order or Start throws.
	/// </summary>
	public TextMesh []	texts;
	/// <summary>
	/// elements[0] is the anchor and the rest are laid out beneath it in array order; each needs a
	/// renderer, because its bounds set the gaps.
	/// </summary>
	public GameObject[] elements;
	/// <summary>
	/// The order is fixed by Start: 0 support, 1 terms, 2 privacy, 3 OpenCytera.
	/// </summary>
	public UIButton[] links;

	protected override void Start ()
	{
		base.Start ();

		texts [0].text = Locale.GetWrappedString("ABOUT_TITLE", 24);
		// The %1 placeholder in the localized version string is replaced by the version read from
		// the native binding.
		texts [1].text = Locale.GetWrappedString("ABOUT_VERSION", 24).Replace("%1", GetAppVersionString());

		texts [2].text = Locale.GetWrappedString("ABOUT_PUBLISHER", 28);
		texts [3].text = Locale.GetWrappedString("ABOUT_DEVELOPER", 28);

		texts [4].text = Locale.GetWrappedString("ABOUT_VISIT", 28);	
		texts [5].text = Locale.GetWrappedString("ABOUT_CUSTOMER_SUPPORT", 28);
		texts [6].text = Locale.GetWrappedString("ABOUT_TERMS_OF_USE", 28);
		texts [7].text = Locale.GetWrappedString("ABOUT_PRIVACY_POLICY", 28);

		texts [8].text = Locale.GetWrappedString("CREDITS", 28);
		texts [9].text = Locale.GetWrappedString("CREDITS_CYTERA", 28);
		texts [10].text = Locale.GetWrappedString("CREDITS_CYTERA_TITLES", 66);
		texts [11].text = Locale.GetWrappedString("CREDITS_AMBER", 28);
		texts [12].text = Locale.GetWrappedString("CREDITS_AMBER_TITLES", 66);

		texts [13].text = Locale.GetWrappedString("ABOUT_UNITY", 28);

		links [0].OnPress += OpenSupport;
		links [1].OnPress += OpenTerms;
		links [2].OnPress += OpenPrivacy;
		links [3].OnPress += OpenCytera;

		float elementSpacing = 1.0f;

		float offset = -3.5f;
		// Moves the first element down by 3.5 local units before its world bounds are read below,
		// so the whole column shifts with it.
		elements[0].transform.localPosition = new Vector3 ( elements[0].transform.localPosition.x, elements[0].transform.localPosition.y + offset , elements[0].transform.localPosition.z);

		// y starts at the world bottom edge of the first element, which is its center minus half
		// its height.
		float y = elements[0].transform.position.y - elements[0].renderer.bounds.extents.y;

		y -= elementSpacing;

		// Each later element is centered half its height below y, then y drops by its full height
		// plus the spacing. Example: first bottom at 2 and spacing 1 give y = 1, so an element 4
		// tall is centered at -1 and y becomes -4.
		for (int i = 1; i < elements.Length; ++i) 
		{
			float yy = y - elements[i].renderer.bounds.extents.y;
			elements[i].transform.position = new Vector3 (elements[i].transform.position.x, yy, elements[i].transform.position.z);
			y -= elements[i].renderer.bounds.size.y;
			y -= elementSpacing;
		}
	}
	
	/// <summary>
	/// Both limits start at the container's own y, so the span always includes that point. A
	/// child's top and bottom are its transform y plus or minus half its bounds height. With no
	/// children the result is 0.
	/// </summary>
	protected override float GetTextHeight ()
	{
		float maxY = textContainer.transform.position.y ;
		float minY = textContainer.transform.position.y ;

		TextMesh [] texts = textContainer.GetComponentsInChildren<TextMesh>();

		for (int i = 0; i < texts.Length; ++i) 
		{
			Bounds b = texts[i].renderer.bounds;

			if ( texts[i].gameObject.transform.position.y + (b.size.y / 2.0f) > maxY )
			{
				maxY = texts[i].gameObject.transform.position.y + (b.size.y / 2.0f);
			}

			if ( texts[i].gameObject.transform.position.y - (b.size.y / 2.0f) < minY )
			{
				minY = texts[i].gameObject.transform.position.y - (b.size.y / 2.0f);
			}
		}

		// Sprites are measured the same way, so images count toward the scrollable height as well
		// as text.
		SpriteRenderer [] sprites = textContainer.GetComponentsInChildren <SpriteRenderer>();

		for (int i = 0; i < sprites.Length; ++i) 
		{
			Bounds b = sprites[i].renderer.bounds;

			if ( sprites[i].gameObject.transform.position.y + (b.size.y / 2.0f) > maxY )
			{
				maxY = sprites[i].gameObject.transform.position.y + (b.size.y / 2.0f);
			}
			
			if ( sprites[i].gameObject.transform.position.y - (b.size.y / 2.0f) < minY )
			{
				minY = sprites[i].gameObject.transform.position.y - (b.size.y / 2.0f);
			}
		}

		float height = maxY - minY;

		return height;
	}

	string GetSupportURL()
	{
		// This is a prefix test, and any locale that matches no listed prefix falls through to the
		// default URL.
		string currentLanguage = Locale.DetectLocale();
		
		if (currentLanguage.StartsWith("ru"))
	    	return "http://help.publisher.example/ru";

		return "http://help.publisher.example/Games/Cinderella-Free-Fall";
	}

	string GetTermsURL()
	{
		string currentLanguage = Locale.DetectLocale();
		
		if (currentLanguage.StartsWith("ru"))
	    	return "http://terms.publisher.example/russian";
		
		if(currentLanguage.StartsWith("it"))
			return "http://terms.publisher.example/italian";
		
		if(currentLanguage.StartsWith("es"))			
			return "http://terms.publisher.example/spanish";
		
		if(currentLanguage.StartsWith("fr"))
			return "http://terms.publisher.example/french";
		
		if(currentLanguage.StartsWith("pt"))			
			return "http://terms.publisher.example/portuguese";
		
		if(currentLanguage.StartsWith("de"))			
			return "http://terms.publisher.example/german";
		
		if(currentLanguage.StartsWith("ja"))			
			return "http://terms.publisher.example/japanese";
		
		// The Chinese checks need the region suffix joined with an underscore; a bare "zh" gets
		// the default.
		if(currentLanguage.StartsWith("zh_TW"))		
			return "http://terms.publisher.example/chinese-traditional-taiwan";
		
		if(currentLanguage.StartsWith("zh_CN"))		
			return "http://terms.publisher.example/chinese-simplified";
		
		if(currentLanguage.StartsWith("ko"))			
			return "http://terms.publisher.example/korean";
		
		return "http://terms.publisher.example";
	}

	string GetPrivacyURL()
	{
		string currentLanguage = Locale.DetectLocale();
		
		if (currentLanguage.StartsWith("ru"))
			return "https://privacy.publisher.example/privacy-policy-translations/russian";
		
		if (currentLanguage.StartsWith("it"))
			return "https://privacy.publisher.example/privacy-policy-translations/italian";
			
		if (currentLanguage.StartsWith("es"))
			return "https://privacy.publisher.example/privacy-policy-translations/spanish";
		
		if (currentLanguage.StartsWith("fr"))
			return "https://privacy.publisher.example/privacy-policy-translations/french";
		
		if (currentLanguage.StartsWith("pt"))
			return "https://privacy.publisher.example/privacy-policy-translations/portuguese";
		
		if (currentLanguage.StartsWith("de"))
			return "https://privacy.publisher.example/privacy-policy-translations/german";
		
		if (currentLanguage.StartsWith("ja"))
			return "https://privacy.publisher.example/privacy-policy-translations/japanese";
		
		if (currentLanguage.StartsWith("zh_TW"))
			return "https://privacy.publisher.example/privacy-policy-translations/chinese-traditional-hong-kong";
		
		if (currentLanguage.StartsWith("zh_CN"))
			return "https://privacy.publisher.example/privacy-policy-translations/chinese-simplified";
		
		if (currentLanguage.StartsWith("ko"))
			return "https://privacy.publisher.example/privacy-policy-translations/korean";
		
		return "http://corporate.publisher.example/corporate/pp.html";
	}

	public void OpenSupport()
	{
		// The scroll camera is off while the confirmation is shown. The first callback turns it
		// back on when the window is dismissed, and OpenUrl turns it on before leaving the app.
		scrollCamera.enabled = false;
		Singleton<UIManager>.Instance.ShowInteractiveWindow<SureExit>( ()=>{ scrollCamera.enabled = true; }, ()=>{ OpenUrl(GetSupportURL()); });
	}

	public void OpenTerms()
	{
		scrollCamera.enabled = false;
		Singleton<UIManager>.Instance.ShowInteractiveWindow<SureExit> ( ()=>{ scrollCamera.enabled = true; }, ()=>{ OpenUrl(GetTermsURL()); }); 
	}

	public void OpenPrivacy()
	{
		scrollCamera.enabled = false;
		Singleton<UIManager>.Instance.ShowInteractiveWindow<SureExit>( ()=>{ scrollCamera.enabled = true; }, ()=>{ OpenUrl(GetPrivacyURL()); });
	}
	
	public void OpenCytera()
	{
		scrollCamera.enabled = false;

		// This compares the exact current locale, unlike the prefix tests in the URL getters.
		if ( Locale.currentLocale == "ru_RU" )
		{
			Singleton<UIManager>.Instance.ShowInteractiveWindow<SureExit>( ()=>{ scrollCamera.enabled = true; }, ()=>{ OpenUrl("http://ru.publisher.example"); });
		}
		else
		{
			Singleton<UIManager>.Instance.ShowInteractiveWindow<SureExit>( ()=>{ scrollCamera.enabled = true; }, ()=>{ OpenUrl("http://www.publisher.example"); });
		}
	}

	/// <summary>
	/// Re-enables the scroll camera before handing the URL to the OS, so the screen responds again
	/// on return.
	/// </summary>
	public void OpenUrl ( string url )
	{
		scrollCamera.enabled = true;
		Application.OpenURL(url);
	}

	/// <summary>
	/// Editor aid: while the object is selected, draws each element's renderer bounds in red,
	/// centered on its transform.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		for ( int i=0; i<elements.Length; ++i ) 
		{
			Gizmos.color = Color.red;
			
			Vector3 center = elements[i].transform.position;
			
			Gizmos.DrawWireCube ( center , elements[i].renderer.bounds.size );
		}
	}

	/// <summary>
	/// The version text comes from the native notifications binding.
	/// </summary>
	protected string GetAppVersionString()
	{
		return NotificationsBinding.Native_GetVersionString();
	}
}
