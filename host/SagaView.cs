// The text view of scene "saga": the chapter, each level icon as drawn, the star total, lives and the next-life countdown.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class View
{
	/// <summary>
	/// Nothing is written unless the current scene is saga and both a Levels and a LevelList object
	/// exist; every later line reads those objects and the ones found below.
	/// </summary>
	static partial void Saga(TextWriter output)
	{
		Levels levels = Object.FindObjectOfType(typeof(Levels)) as Levels;
		LevelList list = Object.FindObjectOfType(typeof(LevelList)) as LevelList;
		if(EngineLoop.CurrentScene != "saga" || levels == null || list == null)
		{
			return;
		}
		SagaMap map = (SagaMap)Object.FindObjectOfType(typeof(SagaMap));
		// The chapter is printed one-based (ActiveChapterNo 0 gives chapter 1), and the map
		// position and zoom with two decimals in invariant culture.
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "saga: chapter {0}, map at {1:0.00},{2:0.00} zoom {3:0.00}",
			levels.ActiveChapterNo + 1, map.transform.position.x, map.transform.position.y, map.zoomLevel));

		LevelIcon[] icons = EngineLoop.LiveObjects.Select(o => o.GetComponent<LevelIcon>()).Where(i => i != null).OrderBy(i => i.levelNum).ToArray();
		output.WriteLine("  levels: " + string.Join(", ", icons.Select(icon =>
		{
			// A locked icon reads locked whatever its sprite; otherwise it is current when its
			// sprite is the list's current-level icon, else unlocked.
			string state = icon.isLocked ? "locked" : icon.GetComponent<SpriteRenderer>().sprite == list.currentlevelIcon ? "current" : "unlocked";
			// The star count is the sprite's index in starIcons: index 3 prints 3*, while index 0,
			// or a sprite not in the array (-1), prints nothing.
			int stars = System.Array.IndexOf(list.starIcons, icon.starSpriteRenderer.sprite);
			return icon.levelText.text + " " + state + (stars > 0 ? " " + stars + "*" : "");
		})));
		if(list.progressAvatar != null)
		{
			// Taking away the avatar's fixed y offset gives the point it stands on, and the icon
			// nearest that point in local space is reported as its level.
			Vector3 stand = list.progressAvatar.transform.localPosition - new Vector3(0f, LevelList.PROGRESS_AVATAR_Y_OFFSET, 0f);
			LevelIcon near = icons.OrderBy(i => (i.transform.localPosition - stand).magnitude).First();
			output.WriteLine("  avatar at level " + near.levelNum + (list.iconToUnlock != null ? ", unlocking level " + list.iconToUnlock.levelNum : ""));
		}

		SagaMenu menu = Object.FindObjectOfType(typeof(SagaMenu)) as SagaMenu;
		if(menu != null && !menu.buttonLives.gameObject.activeInHierarchy)
		{
			output.WriteLine("  menu buttons hidden");
		}
		else if(menu != null)
		{
			Transform timer = menu.buttonLives.transform.Find("TimerContainer");
			// An inactive TimerContainer means no life is pending, and the line then prints full.
			output.WriteLine("  stars " + menu.starsText.text + ", lives " + menu.buttonLives.transform.Find("Circle/LivesText").GetComponent<TextMesh>().text
				+ ", next life " + (timer.gameObject.activeSelf ? timer.Find("Timer").GetComponent<TextMesh>().text : "full"));
		}

		LevelPlay prompt = Object.FindObjectOfType(typeof(LevelPlay)) as LevelPlay;
		if(prompt != null)
		{
			output.WriteLine("  companions: " + string.Join(", ", prompt.powerupButtons.Select(b =>
				b.name + " " + b.buttonText.text + (!b.available ? (b.locked ? " locked" : " unavailable") : b.state == UIDualStateButton.State.Down ? " selected" : ""))));
		}
	}
}
