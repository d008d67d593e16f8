/*
 * Fills ten localized how-to-play texts, wrapped at 26, then stacks the layout elements top to
 * bottom with a fixed gap between them. It also reports the content height the scrolling base
 * class works with. Start runs after base.Start and positions the elements. GetTextHeight then
 * measures every TextMesh and SpriteRenderer under textContainer, wherever they ended up.
 */
using UnityEngine;

/// <summary>
/// How to play window.
/// </summary>
public class HowToPlay : UIScrollableText {

	public TextMesh[] texts;
	public GameObject[] elements;


	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start () {
		base.Start ();

		// texts needs at least ten entries: keys HOW_TO_PLAY_1 to HOW_TO_PLAY_10 go to indexes 0
		// to 9.
		texts [0].text = Locale.GetWrappedString( "HOW_TO_PLAY_1", 26 );
		texts [1].text = Locale.GetWrappedString( "HOW_TO_PLAY_2", 26 );
		texts [2].text = Locale.GetWrappedString( "HOW_TO_PLAY_3", 26 );
		texts [3].text = Locale.GetWrappedString( "HOW_TO_PLAY_4", 26 );
		texts [4].text = Locale.GetWrappedString( "HOW_TO_PLAY_5", 26 );
		texts [5].text = Locale.GetWrappedString( "HOW_TO_PLAY_6", 26 );
		texts [6].text = Locale.GetWrappedString( "HOW_TO_PLAY_7", 26 );
		texts [7].text = Locale.GetWrappedString( "HOW_TO_PLAY_8", 26 );
		texts [8].text = Locale.GetWrappedString( "HOW_TO_PLAY_9", 26 );
		texts [9].text = Locale.GetWrappedString( "HOW_TO_PLAY_10", 26 );

		float margin=1f;
		// The first element is moved down 1.5 units in local space before the rest are stacked
		// below it.
		float accumulated_margin = -1.5f;

		elements [0].transform.localPosition = new Vector3 (elements[0].transform.localPosition.x,
		                                                    elements[0].transform.localPosition.y + accumulated_margin,
		                                                    elements[0].transform.localPosition.z);


		// indent starts at the first element's bottom edge in world space, which is half its
		// renderer height below its position, and then drops one margin.
		float indent = elements [0].transform.position.y - elements [0].renderer.bounds.size.y / 2f;
		indent -= margin;

		for (int i = 1; i < elements.Length; i++) {
			// Each element is centred half its height below indent, so its top edge lands on
			// indent. For example, with the first bottom at 2 and a margin of 1, indent is 1. An
			// element 4 high is centred at -1, and indent moves to 1 - 4 - 1 = -4.
			float offset = indent - elements [i].renderer.bounds.size.y/2f;
			elements [i].transform.position = new Vector3 (elements [i].transform.position.x, offset , elements [i].transform.position.z);

			indent -= elements [i].renderer.bounds.size.y;
			indent -= margin;
		}

	}


	// Content height in world units
	protected override float GetTextHeight() {
		// Both bounds start at the container's y, so the span always includes that point, and a
		// container with no children yields 0.
		float max_y = textContainer.transform.position.y;
		float min_y = textContainer.transform.position.y;

		TextMesh[] textelements = textContainer.GetComponentsInChildren<TextMesh>();
		for (int i = 0; i < textelements.Length; i++) {
			Bounds bounds = textelements[i].renderer.bounds;
			if (textelements[i].gameObject.transform.position.y+bounds.size.y/2f > max_y) {
				max_y = textelements[i].gameObject.transform.position.y+bounds.size.y/2f;
			}
			if (textelements[i].gameObject.transform.position.y-bounds.size.y/2f < min_y) {
				min_y = textelements[i].gameObject.transform.position.y-bounds.size.y/2f;
			}
		}
		
		// Sprites are measured with the same top and bottom test as the texts, so icons extend the
		// height too.
		SpriteRenderer[] spriteelements = textContainer.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < spriteelements.Length; i++) {
			Bounds bounds = spriteelements[i].renderer.bounds;
			if (spriteelements[i].gameObject.transform.position.y+bounds.size.y/2f > max_y) {
				max_y = spriteelements[i].gameObject.transform.position.y+bounds.size.y/2f;
			}
			if (spriteelements[i].gameObject.transform.position.y-bounds.size.y/2f < min_y) {
				min_y = spriteelements[i].gameObject.transform.position.y-bounds.size.y/2f;
			}
		}

		return max_y - min_y;
	}




}
