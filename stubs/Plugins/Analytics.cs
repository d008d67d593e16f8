// Stand-in for the analytics service facade: each event writes one log line, nothing is sent.
using UnityEngine;

public static class Analytics
{
	/// <summary>
	/// ConnectGame logs tutorial steps as (FTUEvent)(6 + step), so values 6 on are tutorial_step_N (value 6 + N);
	/// a level holds its step count in its file, and steps up to 10 are named.
	/// </summary>
	public enum FTUEvent
	{
		main_menu_displayed,
		play_button_pressed,
		saga_map_displayed,
		level_1_node_button_pressed,
		level_1_play_button_pressed,
		level_1_gameboard_displayed,
		tutorial_step_0,
		tutorial_step_1,
		tutorial_step_2,
		tutorial_step_3,
		tutorial_step_4,
		tutorial_step_5,
		tutorial_step_6,
		tutorial_step_7,
		tutorial_step_8,
		tutorial_step_9,
		tutorial_step_10,
		level_1_completed_successfully,
		level_1_continue_button_pressed,
		level_7_first_move_freeplay,
		level_7_fail_ok_button_pressed
	}

	static void Log(string text)
	{
		Debug.Log("[Analytics] " + text);
	}

	public static void LogGameActionFTUE(FTUEvent ev, int levelIndex = 0) { Log("FTUE " + ev + " level " + levelIndex); }
	public static void LogGameActionStart() { Log("game start"); }
	public static void LogGameActionSuccess() { Log("game success"); }
	public static void LogGameActionFail() { Log("game fail"); }
	public static void LogGameActionSoftFail() { Log("game soft fail"); }
	public static void LogGameActionStarRating(int stars) { Log("stars " + stars); }
	public static void LogGameActionUsePowerup(Powerup.Types type) { Log("use powerup " + type); }
	public static void LogEventTiming() { Log("timing"); }
	public static void LogEventAddAction() { Log("add action"); }
	public static void LogEventPaymentAction(InAppPurchase.Product product) { Log("payment " + product); }
	public static void LogEventNavigationAction(string lastButtonPressed, string fromWindowName, string toWindowName) { Log("navigation " + lastButtonPressed + ": " + fromWindowName + " -> " + toWindowName); }
	public static void LogEventPageView(string pageName, string arg2, string arg3) { Log("page view " + pageName); }
}
