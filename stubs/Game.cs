/*
 * Stand-in for the game, Lethal Company: the item asset, the grabbable item base class, the round
 * singletons and the player. Nothing is simulated; HUD tips, noises and explosions print one line
 * each, and ShipLeave is a real method for Harmony to patch.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Unity.Netcode;

public class Item : ScriptableObject
{
    public GameObject spawnPrefab;
    public int minValue;
    public int maxValue;
    public Vector3 restingRotation;
    public Vector3 rotationOffset;
    public Vector3 positionOffset;
    public bool canBeInspected;
    public bool saveItemVariable;
    public bool allowDroppingAheadOfPlayer;
}

public class GrabbableObject : NetworkBehaviour
{
    public bool grabbable;
    public bool grabbableToEnemies;
    public float useCooldown;
    public bool scrapPersistedThroughRounds;
    public Item itemProperties;
    public GameNetcodeStuff.PlayerControllerB playerHeldBy;
    public bool isInShipRoom;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual int GetItemDataToSave()
    {
        return 0;
    }

    public virtual void LoadItemSaveData(int saveData)
    {
    }

    public virtual void SetControlTipsForItem()
    {
    }

    public virtual void GrabItem()
    {
    }

    public virtual void ReactToSellingItemOnCounter()
    {
    }

    public virtual void ItemActivate(bool used, bool buttonDown = true)
    {
    }
}

public class HUDManager : MonoBehaviour
{
    public static HUDManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void ChangeControlTipMultiple(string[] allLines, bool holdingItem, Item itemProperties)
    {
        Console.WriteLine("[tips] " + string.Join(" | ", allLines));
    }

    public void DisplayTip(string headerText, string bodyText, bool isWarning, bool useSave, string prefsKey)
    {
        Console.WriteLine($"[tip] {headerText} {bodyText.Replace("\n", " ")}");
    }
}

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance;
    /// <summary>
    /// True while the ship is in orbit, false once it has landed on a moon.
    /// </summary>
    public bool inShipPhase = true;
    /// <summary>
    /// Players connected besides the host; 0 when playing alone.
    /// </summary>
    public int connectedPlayersAmount;

    private void Awake()
    {
        Instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShipLeave()
    {
        Console.WriteLine("[round] the ship leaves for orbit");
        inShipPhase = true;
    }
}

public class RoundManager : NetworkBehaviour
{
    public static RoundManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayAudibleNoise(Vector3 noisePosition, float noiseRange, float noiseLoudness, int timesPlayedInSameSpot, bool noiseIsInsideClosedShip, int noiseID)
    {
        Console.WriteLine($"[noise] at {noisePosition}, range {noiseRange.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
    }
}

public class Landmine : NetworkBehaviour
{
    public static void SpawnExplosion(Vector3 explosionPosition, bool spawnExplosionEffect, float killRange, float damageRange, int nonLethalDamage, float physicsForce, GameObject overridePrefab, bool goThroughCar)
    {
        Console.WriteLine($"[explosion] at {explosionPosition}");
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public bool IsInspectingItem;
    }
}
