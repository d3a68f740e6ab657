/*
 * Loads the plushie's assets and settings at startup, turns the bundled item into spawnable
 * networked scrap, and wires the optional integrations. Awake binds the config first, loads
 * sounds, face materials and the icon from an asset bundle beside the assembly, attaches
 * PlushieItem to the item's spawn prefab, then registers it with LethalLib. The static fields are
 * the state every plushie reads: face materials and sounds, config entries, and PanicMode, which
 * the meltdown listener raises and the ship-leave patch clears.
 */
using BepInEx;
using System.IO;
using System.Reflection;
using LethalLib.Modules;
using static LethalLib.Modules.Levels;
using Unity.Netcode;
using UnityEngine;
using static BepInEx.BepInDependency;
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using HarmonyLib;



namespace JenyaPlushie
{
    /// <summary>
    /// Both dependencies are soft: the plugin loads without them and checks for them at runtime
    /// through the properties below.
    /// </summary>
    [BepInPlugin("taltetor.jplushie", "Jenya Plushie", "0.1.0")]
    [BepInDependency("ainavt.lc.lethalconfig", DependencyFlags.SoftDependency)]
    [BepInDependency("me.loaforc.facilitymeltdown", DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public static Plugin instance;
        /// <summary>
        /// Polled by every PlushieItem each frame; each plushie compares it with its own tracker
        /// and swaps its face when it flips.
        /// </summary>
        public static bool PanicMode = false;

        /// <summary>
        /// Queried from the chainloader on each access, so the answer reflects which plugins are
        /// loaded at the moment Awake asks.
        /// </summary>
        public static bool LethalCfgDownloaded { get => Chainloader.PluginInfos.ContainsKey("ainavt.lc.lethalconfig"); }
        public static bool MeltdownDownloaded { get => Chainloader.PluginInfos.ContainsKey("me.loaforc.facilitymeltdown"); }

        public static AudioClip SquishFX;
        public static AudioClip SellFX;
        public static AudioClip PocketFX;
        public static Material Face1Mat;
        public static Material Face2Mat;
        public static Material Face3Mat;
        public static Material FaceFearMat;
        public static Sprite CfgIco;
        public static Item Jplushie;
        public static ConfigEntry<bool> OverWhelmWarning { get; private set; }
        public static ConfigEntry<bool> AllowLogger { get; private set; }
        public static ConfigEntry<bool> AllowBitchToBeAnnoying { get; private set; }
        public static ConfigEntry<bool> FaceChange { get; private set; }
        public static ConfigEntry<int> MinCost { get; private set; }
        public static ConfigEntry<int> MaxCost { get; private set; }
        public static ConfigEntry<int> SpawnRate { get; private set; }
        public static ConfigEntry<bool> allowexplode { get; private set; }
        public static ConfigEntry<float> reliefcooldown { get; private set; }
        public static ConfigEntry<float> AnnoyingFactor { get; private set; }
        public static ConfigEntry<int> squeezemax {  get; private set; }
        public static ConfigEntry<bool> allowexplodeonship { get; private set; }

        /// <summary>
        /// Reads AllowLogger, so it must not run before CfgInit has bound the entries.
        /// </summary>
        public void ManualLog(string mess)
        {
            if (AllowLogger.Value)
                Logger.LogInfo(mess);
        }

        public static Harmony harmony = new Harmony("taltetor.jplushie");
        /// <summary>
        /// Shared by all plushies; SetControlTipsForItem rewrites index 2 in place before each
        /// display.
        /// </summary>
        public static string[] JplushieToolTips = new string[] { "Drop plushie : [G]", "Inspect : [Z]", "Squeeze plushie : [LMB]" };

        private void CfgInit()
        {
            // This group and the explosive group are read by PlushieItem at use time or every
            // frame, so edits apply while playing.
            AllowBitchToBeAnnoying = Config.Bind("General", "Allow Bitch To Be Annoying", true, "Allows players to squeeze plushie, making a noize.");
            AnnoyingFactor = Config.Bind("General", "Use cooldown", 0.15f, "Cooldown between every squeeze.");
            FaceChange = Config.Bind("General", "Change face on squeeze", true, "Makes plushie change its face when squeezed.");

            allowexplode = Config.Bind("Explosive", "Allow Explode", true, "Makes plushie explode if spamming squeezing.");
            allowexplodeonship = Config.Bind("Explosive", "Allow Explode On Ship", false, "Allows plushie explode while orbiting.");
            OverWhelmWarning = Config.Bind("Explosive", "Overwhelmed warning", true, "Show overwhelmed warning before exploding.");
            reliefcooldown = Config.Bind("Explosive", "Explosion spam cooldown", 0.55f, "Time for which explosion squeeze count will reset.");
            squeezemax = Config.Bind("Explosive", "Explosion spam max", 18, "Amount of squeeze you need for plushie to explode.");

            // Cost and weight are read only once in Awake, which is why this section needs a
            // restart.
            MaxCost = Config.Bind("Spawn (Require game restart)", "Maximum cost value", 134, "Maximum value plushie can cost.");
            MinCost = Config.Bind("Spawn (Require game restart)", "Minimum cost value", 58, "Minimum value plushie can cost.");
            SpawnRate = Config.Bind("Spawn (Require game restart)", "Spawn weight", 75, new ConfigDescription("Spawn weight for plushie.", new AcceptableValueRange<int>(0, 1000)));
            
            AllowLogger = Config.Bind("Debug", "Enable log", false, "For debug purpose only\nOutputs logs.");
        }

        private void Awake()
        {
            // Set first so ManualLog callers and the other classes can reach the plugin through
            // the static field.
            instance = this;

            CfgInit();

            Logger.LogInfo("Accessing Jplushie bundle...");

            // The bundle file named jplushie is expected in the same folder as this assembly.
            string bundlePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "jplushie");
            var bundle = AssetBundle.LoadFromFile(bundlePath);

            Jplushie = bundle.LoadAsset<Item>("Assets/Item/JenyaPlushieItem.asset");

            SquishFX = bundle.LoadAsset<AudioClip>("Assets/Item/fatFuckSquish.wav");
            SellFX = bundle.LoadAsset<AudioClip>("Assets/Item/fatFuckSelled.wav");

            Face1Mat = bundle.LoadAsset<Material>("Assets/Item/JenyaPlushie/Materials/JMatFace1.mat");
            Face2Mat = bundle.LoadAsset<Material>("Assets/Item/JenyaPlushie/Materials/JMatFace2.mat");
            Face3Mat = bundle.LoadAsset<Material>("Assets/Item/JenyaPlushie/Materials/JMatFace3.mat");
            FaceFearMat = bundle.LoadAsset<Material>("Assets/Item/JenyaPlushie/Materials/JMatFaceFear.mat");

            CfgIco = bundle.LoadAsset<Sprite>("Assets/Item/JenyaPlushie/jCFGico.png");
            // Keeps the range ordered: with min 200 and max 134, min is rewritten to 133 in the
            // config entry.
            if (MinCost.Value > MaxCost.Value) MinCost.Value = MaxCost.Value - 1;

            // Added to the prefab rather than an instance, so every copy spawned from it carries
            // PlushieItem with these settings.
            var scrapComponent = Jplushie.spawnPrefab.AddComponent<PlushieItem>();
            scrapComponent.grabbable = true;
            scrapComponent.grabbableToEnemies = true;
            scrapComponent.useCooldown = AnnoyingFactor.Value;
            scrapComponent.scrapPersistedThroughRounds = true;
            Jplushie.minValue = MinCost.Value;
            Jplushie.maxValue = MaxCost.Value;

            // Links the component to its item asset; PlushieItem.Start later edits this same
            // asset.
            scrapComponent.itemProperties = Jplushie;

            // The prefab has to be registered with Netcode before it can be spawned over the
            // network and use the RPCs in PlushieItem.
            NetworkPrefabs.RegisterNetworkPrefab(Jplushie.spawnPrefab);
            Utilities.FixMixerGroups(Jplushie.spawnPrefab);
            // Registered on every level type with the configured weight, 75 by default within a 0
            // to 1000 range.
            Items.RegisterScrap(Jplushie, SpawnRate.Value, LevelTypes.All);

            if (LethalCfgDownloaded)
            {
                Logger.LogInfo("LethalConfig detected, updating mod info and ico");
                IsoHandler.SetCFGInfo(CfgIco);
            }

            if (MeltdownDownloaded)
            {
                Logger.LogInfo("FacilityMeltDown detected, calling MeltdownListenerInit");
                IsoHandler.MeltdownListenerInit();
            }

            Logger.LogInfo("Jenya plushie inited, patching Harmony...\n\nIf you read this you owe me 30 bucks\n\n");

            // Applies every Harmony patch in this assembly, including the ship-leave postfix that
            // clears PanicMode.
            harmony.PatchAll();
        }
    }
}
