/*
 * Holds the active language. LoadLocale fills a static key-to-text table from a downloaded XML
 * file or a bundled resource, then picks the matching font and title sprites that the getters
 * return. GetString and the wrapping helpers read that table, so LoadLocale must run first or
 * every lookup returns its key. DetectLocale maps the system language to a code for LoadLocale or
 * ChangeLocale.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System;


public class Locale
{
	/// <summary>
	/// Starts as "en_US", so ChangeLocale("en_US") does nothing until another locale has been
	/// loaded.
	/// </summary>
	public static string currentLocale = "en_US";
	private static Font currentFont;
	private static Dictionary<String, String > texts = new Dictionary<String, String>();

	private static Sprite titleSprite = null;
	private static Sprite shortTitleSprite = null;

	public static string GetString(string key)
	{
		// A missing key is logged and returned unchanged, so untranslated text shows its key.
		if (texts.ContainsKey(key))
		{
			return texts[key];
		}

		Debug.Log("[Locale] string not found: " + key);
		return key;
	}

	public static Font GetFont()
	{
		return currentFont;
	}

	public static Sprite GetTitleSprite()
	{
		return titleSprite;
	}

	public static Sprite GetShortTitleSprite()
	{
		return shortTitleSprite;
	}

	public static void LoadLocale(string locale)
	{
		texts.Clear();
		string sDesiredLocale=locale;

		// Latin American Spanish reads the es_ES texts, but currentLocale keeps "es_LA", so the
		// font and the es_LA logo are chosen by the desired code.
		if (locale=="es_LA")
		{
			locale="es_ES";
		}

		XmlDocument doc = new XmlDocument();
		// A null resolver stops the parser from fetching external resources such as DTDs.
		doc.XmlResolver = null;

		string sLocaleFilePath = LocalizationServerManager.Instance.GetLanguageFilePath(locale);
		// An empty server path means no downloaded file, so Texts/texts_<locale> is used, then
		// Texts/texts_en_US.
		if (LocalizationServerManager.Instance.GetLanguageFilePath(locale) == string.Empty)
		{
			sLocaleFilePath = "Texts/" + "texts_" + locale;
			TextAsset textAsset = Resources.Load(sLocaleFilePath) as TextAsset;

			if (textAsset == null)
			{
				Debug.Log("Cannot load texts for locale " + locale + " from file " + sLocaleFilePath);		
				sLocaleFilePath = "Texts/" + "texts_" + "en_US";
				textAsset = Resources.Load(sLocaleFilePath) as TextAsset;
				
				if (textAsset == null)
				{
					Debug.Log("Cannot load default texts from file " + sLocaleFilePath);		
					// If neither resource exists, the table stays cleared and currentLocale, font
					// and sprites keep their previous values.
					return;
				}
			}

			doc.LoadXml(textAsset.text);
		}
		else
		{
			doc.Load(sLocaleFilePath);
		}

		foreach(XmlNode node in doc.ChildNodes)
		{
			// Only text elements directly under a top-level texts element are read.
			if(node.Name == "texts")
			{
				foreach(XmlNode text in node.ChildNodes)
				{
					if(text.Name == "text")
					{
						string key = text.Attributes.GetNamedItem("key").Value;
						string value = text.Attributes.GetNamedItem("value").Value;

						// The parser has already decoded entities once, so these turn doubly
						// escaped text into plain characters. &amp; goes last so "&amp;lt;" ends
						// as "&lt;" rather than "<".
						value = value.Replace("&#xA;","\n");
						value = value.Replace("&#xD;","\r");
						value = value.Replace("&#x9;","\t");
						value = value.Replace("&quot;","\"");
						value = value.Replace("&apos;","'");
						value = value.Replace("&lt;","<");
						value = value.Replace("&gt;",">");
						value = value.Replace("&amp;","&");

						// A key that appears twice keeps its last value.
						if (texts.ContainsKey(key))
						{
							texts[key] = value;
						}
						else
						{
							texts.Add(key, value);
						}
					}
				}
			}
		}

		currentLocale = sDesiredLocale;

		LoadFont();
		LoadSprites();
	}

	private static void LoadFont()
	{
		string fontName = "Fonts/GRD65__U";

		// Latin-script locales and ru_RU share one font; each CJK locale loads its own, and
		// unknown codes get the default.
		switch(currentLocale)
		{
		case "en_US":
		case "fr_FR":
		case "it_IT":
		case "de_DE":
		case "es_ES":
		case "es_LA":
		case "pt_BR":
			fontName = "Fonts/GRD65__U";
			break;
		case "ru_RU":
			fontName = "Fonts/GRD65__U";
			break;
		case "ja_JP":
			fontName = "Fonts/MYingHei_JIS0208C";
			break;
		case "ko_KR":
			fontName = "Fonts/YDGothic230";
			break;
		case "zh_CN":
			fontName = "Fonts/MYingHeiBold18030C";
			break;
		case "zh_TW":
			fontName = "Fonts/MYingHeiC-Bold-Big5HKSCS"; 
			break;
		default:
			fontName = "Fonts/GRD65__U";
			break;
		}

		currentFont = (Font) Resources.Load(fontName);
	}

	private static void LoadSprites()
	{
		string logoSpritePath = "TitleSprites/Logo_en_US";
		string smallLogoSpritePath = "TitleSprites/Small_logo_en_US";

		// Most small logos fall back to the en_US art, and de_DE uses the en_US logo too.
		switch(currentLocale)
		{
		case "en_US" :
		case "de_DE" :			 
			logoSpritePath = "TitleSprites/Logo_en_US";
			smallLogoSpritePath = "TitleSprites/Small_logo_en_US";
			break;
		case "fr_FR" :
			logoSpritePath = "TitleSprites/Logo_fr_FR";
			smallLogoSpritePath = "TitleSprites/Small_logo_en_US";			
			break;
		case "it_IT" :
			logoSpritePath = "TitleSprites/Logo_it_IT";
			smallLogoSpritePath = "TitleSprites/Small_logo_it_IT";	
			break;
		case "es_ES":
			logoSpritePath = "TitleSprites/Logo_es_ES";
			smallLogoSpritePath = "TitleSprites/Small_logo_en_US";	
			break;
		case "es_LA" :
			logoSpritePath = "TitleSprites/Logo_es_LA";
			smallLogoSpritePath = "TitleSprites/Small_logo_en_US";	
			break;
		case "pt_BR" :
			logoSpritePath = "TitleSprites/Logo_pt_BR";
			smallLogoSpritePath = "TitleSprites/Small_logo_en_US";	
			break;
		case "ru_RU" :
			logoSpritePath = "TitleSprites/Logo_ru_RU";
			smallLogoSpritePath = "TitleSprites/Small_logo_ru_RU";	
			break;
		case "ja_JP" :
			logoSpritePath = "TitleSprites/Logo_ja_JP";
			smallLogoSpritePath = "TitleSprites/Small_logo_en_US";	
			break;
		case "ko_KR" :
			logoSpritePath = "TitleSprites/Logo_ko_KR";
			smallLogoSpritePath = "TitleSprites/Small_logo_ko_KR";	
			break;
		case "zh_CN" :
			logoSpritePath = "TitleSprites/Logo_zh_CN";
			smallLogoSpritePath = "TitleSprites/Small_logo_zh_CN";	
			break;
		case "zh_TW" :
			logoSpritePath = "TitleSprites/Logo_zh_TW";
			smallLogoSpritePath = "TitleSprites/Small_logo_zh_TW";	
			break;
		default:
			logoSpritePath = "TitleSprites/Logo_en_US";
			smallLogoSpritePath = "TitleSprites/Small_logo_en_US";	
			break;
		}

		titleSprite = Resources.Load(logoSpritePath, typeof(Sprite)) as Sprite;
		shortTitleSprite = Resources.Load(smallLogoSpritePath, typeof(Sprite)) as Sprite;
	}

	public static void ChangeLocale(string newLocale)
	{
		// Reloads only when the code differs, so switching between es_ES and es_LA still reloads
		// the same texts.
		if (newLocale != currentLocale)
		{
			LoadLocale(newLocale);	
		}
	}

	public static string DetectLocale() 
	{
		string _NativeLanguage = NotificationsBinding.Native_GetLanguage();
			
		SystemLanguage sysLang = Application.systemLanguage;
		
		// The native string only refines Spanish and Chinese. A value starting with "es_ES" gives
		// es_ES and any other Spanish gives es_LA; "zh_TW" gives zh_TW and other Chinese gives
		// zh_CN. Unlisted languages get en_US.
		switch(sysLang) 
		{
		case SystemLanguage.English:
			return "en_US";
		case SystemLanguage.French:
			return "fr_FR";
		case SystemLanguage.Italian:
			return "it_IT";
		case SystemLanguage.German:
			return "de_DE";
		case SystemLanguage.Spanish:
			if (_NativeLanguage.StartsWith("es_ES")) 
			{
				return "es_ES";
			}

			return "es_LA";
		case SystemLanguage.Portuguese:
			return "pt_BR";
		case SystemLanguage.Russian:
			return "ru_RU";
		case SystemLanguage.Japanese:
			return "ja_JP";
		case SystemLanguage.Korean:
			return "ko_KR";
		case SystemLanguage.Chinese:
			if (_NativeLanguage.StartsWith("zh_TW")) 
			{
				return "zh_TW";
			}
			
			return "zh_CN";
		default:
			return "en_US";
		}
	}

	/// <summary>
	/// Greedy word wrap. A word that would reach lineLength has its leading space turned into a
	/// newline. A space before '!' is kept attached so the mark never starts a line. A lineLength
	/// of 0 disables wrapping.
	/// </summary>
	private static string WrapLine(string line, int lineLength) 
	{
		if (lineLength == 0 || line.Length <= lineLength) {
			return line;
		}
					
		// Counts include a word's leading space. With lineLength 5, "ab cd ef" becomes
		// "ab\ncd\nef": "ab" fits at 2, " cd" would reach 5 and wraps, and " ef" would reach 6 and
		// wraps.
		char [] chars = line.ToCharArray();
		float currentLettersCount = 0.0f;
		float currentLinesLetterCount = 0.0f;
		string currentWord = string.Empty;
		string resultString = string.Empty;

		for (int i = 0; i < chars.Length; i++) 
		{
			char currentChar = chars[i];

			bool bSpecial = false;
			if (
				i < chars.Length-1 &&
				currentChar == ' ' &&
				chars[i + 1] == '!')
			{
				bSpecial = true;
			}

			// A word ends at a space or at the final character. The final character is added here
			// because the loop ends before the append below would add it.
			if ((currentChar == ' '&&!bSpecial) || i == chars.Length-1)
			{
				if (currentChar != ' '||bSpecial)
				{
					currentWord += currentChar.ToString();
					currentLettersCount = currentLettersCount + 1.0f;
				}
				if (currentLinesLetterCount + currentLettersCount < lineLength) {
					currentLinesLetterCount += currentLettersCount;
					resultString += currentWord;
				}
				else 
				{
					currentLinesLetterCount = currentLettersCount;
					resultString += currentWord.StartsWith(" ") ? "\n" + currentWord.Substring(1) : currentWord;
				}
				
				currentWord = string.Empty;
				currentLettersCount = 0.0f;
			}

			currentWord += currentChar.ToString();
			currentLettersCount = currentLettersCount + 1.0f;

		}

		return resultString;
	}
	
	public static string GetWrappedString(string key, int lineLength = 22) 
	{
		string source = GetString(key);	
		string dest = string.Empty;
		
		// Explicit newlines are kept and each line is wrapped on its own, so letter counts reset
		// at every break.
		string[] lines = source.Split('\n');
		for (int i = 0; i < lines.Length; i++) 
		{
			dest += WrapLine(lines[i], lineLength);
			if (i < lines.Length - 1) 
			{
				dest += "\n";
			}
		}

		return dest;
	}

	public static int GetWrappedStringLines(string key, int lineLength) 
	{
		string wrappedString = GetWrappedString(key, lineLength);
		return GetStringLines(wrappedString);
	}

	public static int GetStringLines(string source) 
	{
		// Counts newlines plus one, so an empty string is one line.
		int nLines = 1;
		foreach(char ch in source)
		{
			if (ch =='\n')
			{
				++nLines;
			}
		}

		return nLines;
	}

	public static void SetFonts(GameObject targetObject)
	{
		if (currentFont == null) {
			return;
		}

		TextMesh[] tmArray = targetObject.GetComponentsInChildren<TextMesh>();

		foreach (TextMesh tm in tmArray)
		{
			tm.font = currentFont;
			// Pointing the shared material at the font's material makes each TextMesh draw glyphs
			// from the new font's texture.
			tm.renderer.sharedMaterial = currentFont.material;
		}
	}
}
