/*
 * Holds global game settings as static fields and constants, including scene names, frame-rate
 * limit, life cap and replenish time, map zoom, and one-shot UI flags.
 */
using UnityEngine;

public class GlobalVars : MonoBehaviour {

    public const string INTRO_SCENE = "intro";
    public const string SAGA_SCENE = "saga";
    public const string GAME_SCENE = "mixedScene";

    public static int fpsLimit = 30;
    public static bool didLottery = true;

    public static bool unlockNextLevelAnim = false;

    public static bool showBuyLives = false;

    public static uint maxLives = 5;    

    public static int liveReplenishTimeSeconds = 1500;
    public static float mapZoom = 1.0f;
}
