/*
 * One test for each thing the plug-in does, then the rules and branches they rest on. Each test
 * loads the plug-in and spawns the plushie through the start's own Host.Start, and reads what the
 * stand-ins show: printed lines, the head's material, the scale, the item asset and the config.
 */
using System;
using System.IO;
using System.Threading;
using FacilityMeltdown.API;
using JenyaPlushie;
using LethalConfig;
using LethalLib.Modules;
using UnityEngine;
using Xunit;

public class PlushieTests
{
    /// <summary>
    /// The file the plug-in's base class opens for its GUID under the working folder; deleting it
    /// before each test makes every bind start from defaults unless a test writes the file first.
    /// </summary>
    private const string ConfigPath = "BepInEx/config/taltetor.jplushie.cfg";
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test; PanicMode is
    /// static and would otherwise carry over, while the static scrap, prefab and listener lists
    /// keep growing, which is why tests read the last registered scrap with [^1].
    /// </summary>
    public PlushieTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        File.Delete(ConfigPath);
        Plugin.PanicMode = false;
        Console.SetOut(output);
    }

    /// <summary>
    /// Counts occurrences by splitting: "a x b x" split on "x" gives three pieces, so two.
    /// </summary>
    private static int Count(string text, string part)
    {
        return text.Split(part).Length - 1;
    }

    /// <summary>
    /// No optional mods and no saved face; with landed false, inShipPhase stays true, as with the
    /// ship in orbit.
    /// </summary>
    private static GrabbableObject Held(bool landed = true)
    {
        var (plushie, player) = Host.Start(false, false, null);
        StartOfRound.Instance.inShipPhase = !landed;
        plushie.playerHeldBy = player;
        plushie.GrabItem();
        return plushie;
    }

    private static void Squeeze(GrabbableObject plushie, int times)
    {
        for (int i = 0; i < times; i++)
            plushie.ItemActivate(true, true);
    }

    [Fact]
    public void LoadBindsDefaultsWritesConfigAndRegistersScrap()
    {
        var (plushie, _) = Host.Start(false, false, null);

        Assert.Contains("Spawn weight = 75", File.ReadAllText(ConfigPath));
        var (item, rarity, levels) = Items.scrapItems[^1];
        // The defaults as the tests expect them: spawn weight 75 on all levels and a value range
        // of 58 to 134.
        Assert.Equal((75, Levels.LevelTypes.All, 58, 134), (rarity, levels, item.minValue, item.maxValue));
        Assert.Contains(item.spawnPrefab, NetworkPrefabs.registeredPrefabs);
        Assert.Same(item, plushie.itemProperties);
        Assert.True(plushie.grabbable && plushie.grabbableToEnemies && plushie.scrapPersistedThroughRounds);
        Assert.Equal(0.15f, plushie.useCooldown);
    }

    [Fact]
    public void ConfigKeepsMinBelowMaxAndSpawnWeightInRange()
    {
        // The minimum of 200 lies above the maximum of 134, and the weight lies far above its
        // range.
        File.WriteAllText(ConfigPath, "[Spawn (Require game restart)]\nMaximum cost value = 134\nMinimum cost value = 200\nSpawn weight = 5000\n");

        Host.Start(false, false, null);

        // The minimum is held one below the maximum, at 133, and the weight is capped at 1000; the
        // rewritten file shows the held minimum.
        Assert.Equal((133, 1000), (Items.scrapItems[^1].item.minValue, Items.scrapItems[^1].rarity));
        Assert.Contains("Minimum cost value = 133", File.ReadAllText(ConfigPath));
    }

    [Fact]
    public void SpawnSetsTheItemAndSavesItsFaceAndRestoresASavedOne()
    {
        var (plushie, _) = Host.Start(false, false, null);

        var item = plushie.itemProperties;
        Assert.True(item.restingRotation.y == -90f && item.canBeInspected && item.saveItemVariable && item.allowDroppingAheadOfPlayer);
        Assert.InRange(plushie.GetItemDataToSave(), 0, 2);
        // A face index from 0 to 2 names material JMatFace1 to JMatFace3, so saved face 2 below
        // gives JMatFace3.
        Assert.Equal($"JMatFace{plushie.GetItemDataToSave() + 1}", Host.Face(plushie));

        (plushie, _) = Host.Start(false, false, 2);
        Assert.Equal(("JMatFace3", 2), (Host.Face(plushie), plushie.GetItemDataToSave()));
    }

    [Fact]
    public void PanicOverridesASavedFaceAtSpawn()
    {
        Plugin.PanicMode = true;
        var (plushie, _) = Host.Start(false, false, 1);

        // Panic at spawn shows the fear face and saves 5, even though face 1 was handed in.
        Assert.Equal(("JMatFaceFear", 5), (Host.Face(plushie), plushie.GetItemDataToSave()));
    }

    [Fact]
    public void SqueezeSoundsMakesNoiseChangesFaceAndSquashesThenSpringsBack()
    {
        // Held in orbit, so the test also shows that a single squeeze needs no landing.
        var plushie = Held(landed: false);
        int face = plushie.GetItemDataToSave();

        plushie.ItemActivate(true, true);
        plushie.Update();

        Assert.Contains("[sound] fatFuckSquish", output.ToString());
        Assert.Contains("range 19.5", output.ToString());
        Assert.NotEqual(face, plushie.GetItemDataToSave());
        // After one squeeze and one frame the plushie is squashed to about 1.614 by 0.676; a
        // hundred more frames bring x back to within one percent of 1.
        Assert.Equal(1.614f, plushie.transform.localScale.x, 0.001f);
        Assert.Equal(0.676f, plushie.transform.localScale.y, 0.001f);
        for (int i = 0; i < 100; i++)
            plushie.Update();
        Assert.InRange(plushie.transform.localScale.x, 1f, 1.01f);
    }

    [Fact]
    public void SqueezeSettingsDisableItOrKeepTheFace()
    {
        var plushie = Held();
        int face = plushie.GetItemDataToSave();

        // With face changes off the squeeze still sounds once but keeps the face; with the
        // annoying setting off, eighteen squeezes add no sound, no explosion and no squeeze tip.
        Plugin.FaceChange.Value = false;
        plushie.ItemActivate(true, true);
        Assert.Equal(1, Count(output.ToString(), "[sound]"));
        Assert.Equal(face, plushie.GetItemDataToSave());

        Plugin.AllowBitchToBeAnnoying.Value = false;
        Squeeze(plushie, 18);
        plushie.SetControlTipsForItem();
        Assert.Equal(1, Count(output.ToString(), "[sound]"));
        Assert.DoesNotContain("[explosion]", output.ToString());
        Assert.Contains("[tips] Drop plushie : [G] | Inspect : [Z] | \n", output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void RapidSqueezesWarnOnceWhenSoloThenExplodeAtTheHolder()
    {
        var plushie = Held();
        plushie.playerHeldBy.transform.position = new Vector3(1f, 2f, 3f);

        // Fourteen rapid squeezes give no warning, the seventeenth gives one, and the eighteenth
        // explodes at the holder's position, (1, 2, 3).
        Squeeze(plushie, 14);
        Assert.DoesNotContain("SQUEEZE WARNING", output.ToString());
        Squeeze(plushie, 3);
        Assert.Equal(1, Count(output.ToString(), "SQUEEZE WARNING"));
        Assert.DoesNotContain("[explosion]", output.ToString());
        Squeeze(plushie, 1);
        Assert.Contains("[explosion] at (1.000, 2.000, 3.000)", output.ToString());

        // With another player connected, eighteen more squeezes explode a second time, but the
        // warning count stays at one.
        StartOfRound.Instance.connectedPlayersAmount = 1;
        Squeeze(plushie, 18);
        Assert.Equal((2, 1), (Count(output.ToString(), "[explosion]"), Count(output.ToString(), "SQUEEZE WARNING")));
    }

    [Theory]
    [InlineData("orbit", false)]
    [InlineData("orbit, explode on ship allowed", true)]
    [InlineData("explode off", false)]
    [InlineData("panic", false)]
    public void ExplosionCountingDependsOnShipSettingsAndPanic(string situation, bool explodes)
    {
        // Every case except the orbit ones is landed; only orbit with explode-on-ship allowed
        // explodes, and panic or the explode setting off stops it.
        var plushie = Held(landed: !situation.StartsWith("orbit"));
        Plugin.allowexplodeonship.Value = situation.Contains("allowed");
        Plugin.allowexplode.Value = situation != "explode off";
        Plugin.PanicMode = situation == "panic";

        Squeeze(plushie, 18);

        Assert.Equal(explodes, output.ToString().Contains("[explosion]"));
    }

    [Fact]
    public void AGapLongerThanTheSpamCooldownRestartsTheCount()
    {
        var plushie = Held();
        // A cooldown of 0.05 seconds with a 200 ms pause between bursts, so the first seventeen
        // squeezes stop counting; seventeen more do not explode and the eighteenth does.
        Plugin.reliefcooldown.Value = 0.05f;

        Squeeze(plushie, 17);
        Thread.Sleep(200);
        Squeeze(plushie, 17);
        Assert.DoesNotContain("[explosion]", output.ToString());
        Squeeze(plushie, 1);
        Assert.Contains("[explosion]", output.ToString());
    }

    [Fact]
    public void HoldDropAndInspectSetScaleOffsetsTipsAndCooldown()
    {
        var (plushie, player) = Host.Start(false, false, null);
        plushie.Update();
        // Lying unheld after a frame, the plushie's y scale is 1.35.
        Assert.Equal(1.35f, plushie.transform.localScale.y);

        plushie.playerHeldBy = player;
        plushie.GrabItem();
        plushie.SetControlTipsForItem();
        player.IsInspectingItem = true;
        Plugin.AnnoyingFactor.Value = 0.3f;
        plushie.Update();
        // A second plushie on the ground shares the item asset and must not reset the offsets.
        var other = (GrabbableObject)new GameObject("other").AddComponent(plushie.GetType());
        other.itemProperties = plushie.itemProperties;
        other.Update();
        Assert.Contains("[tips] Drop plushie : [G] | Inspect : [Z] | Squeeze plushie : [LMB]", output.ToString());
        // Held while inspected: y scale 1, rotation offset x 66.508 and position offset y 0.1,
        // with the cooldown taken from the annoying factor of 0.3.
        Assert.Equal((1f, 66.508f, 0.1f, 0.3f), (plushie.transform.localScale.y, plushie.itemProperties.rotationOffset.x, plushie.itemProperties.positionOffset.y, plushie.useCooldown));

        player.IsInspectingItem = false;
        plushie.Update();
        // Held but not inspected, the offsets become 23.394 and 0.0372; once dropped, the scale
        // returns to 1.35.
        Assert.Equal((23.394f, 0.0372f), (plushie.itemProperties.rotationOffset.x, plushie.itemProperties.positionOffset.y));

        plushie.playerHeldBy = null;
        plushie.Update();
        Assert.Equal(1.35f, plushie.transform.localScale.y);
    }

    [Fact]
    public void SellingPlaysTheSellSoundAndFrightensButKeepsTheSavedFace()
    {
        var (plushie, _) = Host.Start(false, false, 1);

        plushie.ReactToSellingItemOnCounter();

        Assert.Contains("[sound] fatFuckSelled", output.ToString());
        // Selling shows the fear face, but the saved face stays at the 1 it was spawned with.
        Assert.Equal(("JMatFaceFear", 1), (Host.Face(plushie), plushie.GetItemDataToSave()));
    }

    [Fact]
    public void AMeltdownRaisesPanicAndTheNextFrameFrightens()
    {
        // The meltdown mod is marked installed so the plug-in can register its listener; the flag
        // is set at once, and the face changes only on the next Update.
        var (plushie, _) = Host.Start(false, true, null);

        MeltdownAPI.StartMeltdown();
        Assert.True(Plugin.PanicMode);
        plushie.Update();

        Assert.Equal("JMatFaceFear", Host.Face(plushie));
    }

    [Fact]
    public void ShipLeaveClearsPanicThroughThePatchAndTheNextFrameCalms()
    {
        var (plushie, _) = Host.Start(false, false, null);
        Plugin.PanicMode = true;
        plushie.Update();

        // The stub's ShipLeave only prints and sets inShipPhase, so PanicMode being cleared here
        // shows that the plug-in's patch ran.
        StartOfRound.Instance.ShipLeave();
        Assert.False(Plugin.PanicMode);
        plushie.Update();

        // The next frame after panic ends shows one of the three normal faces again.
        Assert.InRange(plushie.GetItemDataToSave(), 0, 2);
        Assert.NotEqual("JMatFaceFear", Host.Face(plushie));
    }

    [Fact]
    public void OptionalModsAreReachedOnlyWhenInstalled()
    {
        Host.Start(false, false, null);
        // Without LethalConfig installed, nothing is handed to it and no detection line is
        // printed.
        Assert.DoesNotContain("[LethalConfig]", output.ToString());
        Assert.DoesNotContain("detected", output.ToString());

        // With LethalConfig marked installed, the next load hands it the icon named jCFGico and a
        // description that names the plushie.
        Host.Start(true, false, null);
        Assert.Equal("jCFGico", LethalConfigManager.ModIcon.name);
        Assert.Contains("Jenya plushie", LethalConfigManager.ModDescription);
    }

    [Fact]
    public void DebugLinesAppearOnlyWithEnableLog()
    {
        Host.Start(false, false, null);
        // The bundle line is printed even with logging off, but the spawn line is not.
        Assert.Contains("Accessing Jplushie bundle", output.ToString());
        Assert.DoesNotContain("Jenya plushie spawned", output.ToString());

        // Logging is switched on by writing the Debug section before the next load binds it.
        File.WriteAllText(ConfigPath, "[Debug]\nEnable log = true\n");
        Host.Start(false, false, null);
        Assert.Contains("Jenya plushie spawned", output.ToString());
    }
}
