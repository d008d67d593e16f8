// The text view of scene "mixedScene": the level and whether it takes a move (ready, busy, ended),
// the layout, the board as a grid, the HUD (moves or time, score, goals), the level's goal counts
// and the tutorial step.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class View
{
	/// <summary>
	/// One token a cell: the tile (colour letter O R P G B, W for colourless; # fixed blocker,
	/// X3 cinder with 3 hits, S paw, D drop tile, * colour bomb, E egg; R@2 trapped twice, R&amp; link
	/// tile, R~ blinking) with its line effect (| vertical, - horizontal, + both), then the slot
	/// (/b soot, /l link, /cR colour); . an empty cell.
	/// </summary>
	static partial void Board(TextWriter output)
	{
		ConnectGame game = Object.FindObjectOfType(typeof(ConnectGame)) as ConnectGame;
		if(game == null || game.board == null || game.boardVisuals == null || game.levelData == null)
		{
			return;
		}
		Board board = game.board;
		BoardVisuals visuals = game.boardVisuals;
		LevelData level = game.levelData;
		bool landscape = visuals.transform.Find("rama/Landscape").gameObject.activeSelf;
		bool loading = (bool)typeof(BaseBoard).GetField("isLoading", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
		output.WriteLine("level " + LevelManager.CurrentLevelIndex() + ": " + board.Rows + "x" + board.Cols
			+ (game.endSequenceRunning ? ", ended" : loading || game.userInputBlocked || Singleton<UIManager>.HasInstance() && Singleton<UIManager>.Instance.HasActiveWindow() ? ", busy" : ", ready")
			+ (level.enableLasso ? "" : ", no lasso"));
		output.WriteLine("layout: " + (landscape ? "landscape" : "portrait") + ", board scale " + PlayNumber(visuals.transform.localScale.x)
			+ ", camera " + PlayNumber(Camera.main.orthographicSize));
		output.WriteLine(("     " + string.Concat(Enumerable.Range(0, board.Cols).Select(c => c.ToString().PadRight(6)))).TrimEnd());
		for(int r = 0; r < board.Rows; r++)
		{
			output.WriteLine(r.ToString().PadRight(5) + string.Concat(Enumerable.Range(0, board.Cols).Select(c => PlayCell(board, r, c).PadRight(6))).TrimEnd());
		}

		GameObject hud = visuals.transform.Find(landscape ? "rama/Landscape" : "rama/Portrait").gameObject;
		string goals = string.Join(", ", Enumerable.Range(0, visuals.goalDisplay.Length)
			.Where(i => visuals.goalDisplay[i].text != "")
			.Select(i => (visuals.goalIcon[i].sprite != null ? visuals.goalIcon[i].sprite.name + " " : "") + visuals.goalDisplay[i].text));
		output.WriteLine("hud: " + PlayHud(hud, "TextMovesTitle") + " " + PlayHud(hud, "TextMoves") + " | " + PlayHud(hud, "TextScoreTitle") + " "
			+ PlayHud(hud, "TextScore") + " | goals: " + goals);
		output.WriteLine("goals: " + string.Concat(level.winConditionsTiles.Select(g => (g.tileType == typeof(NormalTile) ? g.tileColor.ToString() : g.tileType.Name)
			+ " " + g.currentAmount + "/" + g.amountRequired + ", ")) + "score " + level.winConditionScore.currentScore + "/" + level.winConditionScore.targetScore
			+ ", stars " + level.NumStars());
		PlayTutorial(output, game);
	}

	/// <summary>The step, its text, where the pointer is and how many mask holes show.</summary>
	static void PlayTutorial(TextWriter output, ConnectGame game)
	{
		if(game.tutorialActive)
		{
			TextMesh text = game.tutorialText != null ? game.tutorialText.GetComponent<TextMesh>() : null;
			int holes = EngineLoop.LiveObjects.Count(o => o.GetComponent<TutorialMaskHole>() != null && o.GetComponent<TutorialMaskHole>().mask.activeInHierarchy);
			output.WriteLine("tutorial: step " + (game.levelData.currentTutorialStep + 1) + " of " + game.levelData.NumTutorialSteps()
				+ (text != null ? ", text: " + text.text.Replace("\n", " / ") : "")
				+ (game.tutorialPointer != null && game.tutorialPointer.gameObject.activeSelf ? ", pointer" + (game.tutorialPointer.freezed ? " on a power-up" : " on the board") : "")
				+ (holes > 0 ? ", mask holes " + holes : ""));
		}
	}

	static string PlayHud(GameObject hud, string name)
	{
		GameObject text = BoardVisuals.getChildGameObject(hud, name);
		return text != null ? text.GetComponent<TextMesh>().text : "";
	}

	static string PlayNumber(float value)
	{
		return value.ToString("0.00", CultureInfo.InvariantCulture);
	}

	static string PlayCell(Board board, int r, int c)
	{
		BaseTile t = board[r, c];
		NormalSlot slot = board.SlotAt(r, c);
		string token = t == null ? "." : PlayTile(t);
		if(t != null && t.attachedEffect is LineDestroyEffect)
		{
			LineDestroyEffect line = (LineDestroyEffect)t.attachedEffect;
			token += line.vertical && line.horizontal ? "+" : line.vertical ? "|" : line.horizontal ? "-" : "";
		}
		if(slot is BreakableSlot)
		{
			token += "/b";
		}
		else if(slot is LinkSlot)
		{
			token += "/l";
		}
		else if(slot is ColorSlot)
		{
			token += "/c" + PlayColour(slot.TileColor);
		}
		return token;
	}

	static string PlayTile(BaseTile t)
	{
		if(t is BlockerBreakTile)
		{
			return "X" + ((BlockerBreakTile)t).hitPoints;
		}
		if(t is BlockerTile)
		{
			return "#";
		}
		if(t is SpreaderTile)
		{
			return "S";
		}
		if(t is GoalTile)
		{
			return "D";
		}
		if(t is ColorBombTile)
		{
			return "*";
		}
		if(t is EggTile)
		{
			return "E";
		}
		if(t is TrappedTile)
		{
			return PlayColour(t.TileColor) + "@" + ((TrappedTile)t).trapCount;
		}
		if(t is LinkTile)
		{
			return PlayColour(t.TileColor) + "&";
		}
		if(t is BlinkingTile)
		{
			return PlayColour(t.TileColor) + "~";
		}
		return PlayColour(t.TileColor);
	}

	static string PlayColour(TileColors colour)
	{
		return colour == TileColors.None ? "W" : colour.ToString().Substring(0, 1);
	}
}
