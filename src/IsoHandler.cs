/*
 * Holds the calls that touch LethalConfig and FacilityMeltdown, which Plugin.Awake makes only when
 * those plugins are loaded; a meltdown start raises the shared panic flag that every plushie
 * watches.
 */
using FacilityMeltdown.API;
using JenyaPlushie;
using LethalConfig;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class IsoHandler
{
    /// <summary>
    /// Not inlined, so the LethalConfig calls stay inside this method and are resolved only if it
    /// actually runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetCFGInfo(Sprite ICO)
    {
        LethalConfigManager.SetModIcon(ICO);
        LethalConfigManager.SetModDescription("Cute little Jenya plushie which can be found on moons and can be squeezed!");
    }

    public static void MeltdownListenerInit()
    {
        Plugin.instance.ManualLog("Registerating new meltdown listener...");
        MeltdownAPI.RegisterMeltdownListener(MeltDownStartedHandler);
    }

    private static void MeltDownStartedHandler()
    {
        Plugin.instance.ManualLog("Meltdown started, enabling panic mode...");
        Plugin.PanicMode = true;
    }
}
