/*
 * The start: plays the host's part. BepInEx loads the plug-in, the game spawns one plushie and a
 * player, then each command on standard input does what the game would, runs one frame and prints
 * the plushie's face and scale. Usage:
 *   dotnet run --project example -- [--lethalconfig] [--meltdown] [--saved-face N]
 * Commands: land, grab, drop, inspect, squeeze [N], wait SECONDS, sell, meltdown, leave, save.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using BepInEx;
using BepInEx.Bootstrap;
using FacilityMeltdown.API;
using GameNetcodeStuff;
using JenyaPlushie;
using LethalLib.Modules;
using UnityEngine;

int savedFaceAt = Array.IndexOf(args, "--saved-face");
var (plushie, player) = Host.Start(Array.IndexOf(args, "--lethalconfig") >= 0, Array.IndexOf(args, "--meltdown") >= 0,
    savedFaceAt >= 0 ? int.Parse(args[savedFaceAt + 1]) : null);
Console.WriteLine(Host.Describe(plushie));

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    switch (words[0])
    {
        case "land":
            StartOfRound.Instance.inShipPhase = false;
            break;
        case "grab":
            plushie.playerHeldBy = player;
            plushie.GrabItem();
            plushie.SetControlTipsForItem();
            break;
        case "drop":
            plushie.playerHeldBy = null;
            break;
        case "inspect":
            player.IsInspectingItem = !player.IsInspectingItem;
            break;
        case "squeeze":
            // Only the player holding an item can use it.
            if (plushie.playerHeldBy == null)
            {
                Console.WriteLine("the plushie is not held");
                continue;
            }
            for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                plushie.ItemActivate(true, true);
            break;
        case "wait":
            // Frames run while the time passes, about sixty a second.
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < double.Parse(words[1], CultureInfo.InvariantCulture))
            {
                Thread.Sleep(16);
                plushie.Update();
            }
            break;
        case "sell":
            plushie.ReactToSellingItemOnCounter();
            break;
        case "meltdown":
            MeltdownAPI.StartMeltdown();
            break;
        case "leave":
            StartOfRound.Instance.ShipLeave();
            break;
        case "save":
            Console.WriteLine($"saved face: {plushie.GetItemDataToSave()}");
            break;
        default:
            Console.WriteLine($"unknown command: {words[0]}");
            continue;
    }
    plushie.Update();
    Console.WriteLine(Host.Describe(plushie));
}

public static class Host
{
    /// <summary>
    /// Installs the mods named, creates the round with the ship in orbit, loads the plug-in as
    /// BepInEx does, spawns the plushie from the scrap it registered (handing it a saved face
    /// first, when there is one) and makes a player.
    /// </summary>
    public static (GrabbableObject plushie, PlayerControllerB player) Start(bool lethalConfig, bool meltdown, int? savedFace)
    {
        Chainloader.PluginInfos.Clear();
        if (lethalConfig)
            Chainloader.PluginInfos["ainavt.lc.lethalconfig"] = new PluginInfo();
        if (meltdown)
            Chainloader.PluginInfos["me.loaforc.facilitymeltdown"] = new PluginInfo();

        new GameObject("StartOfRound").AddComponent<StartOfRound>();
        new GameObject("HUDManager").AddComponent<HUDManager>();
        new GameObject("RoundManager").AddComponent<RoundManager>();
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();

        var plushie = Items.scrapItems[^1].item.spawnPrefab.GetComponent<GrabbableObject>();
        if (savedFace != null)
            plushie.LoadItemSaveData(savedFace.Value);
        plushie.Start();
        return (plushie, new GameObject("Player").AddComponent<PlayerControllerB>());
    }

    public static string Face(GrabbableObject plushie)
    {
        return plushie.transform.Find("jenyaPlushie/head").GetComponent<Renderer>().material.name;
    }

    public static string Describe(GrabbableObject plushie)
    {
        return $"face {Face(plushie)}, scale {plushie.transform.localScale}";
    }
}
