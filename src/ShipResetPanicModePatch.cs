/*
 * Clears the shared panic flag after the ship leaves, so plushies drop their frightened face.
 */
using HarmonyLib;
using JenyaPlushie;

[HarmonyPatch(typeof(StartOfRound), "ShipLeave")]
public class ShipResetPanicModePatch
{
    [HarmonyPostfix]
    static void ResetPanic()
    {
        Plugin.instance.ManualLog("Ship is leaving, resetting panic mode...");
        Plugin.PanicMode = false;
    }
}
