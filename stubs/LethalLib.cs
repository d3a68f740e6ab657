/*
 * Stand-in for LethalLib: keeps the network prefabs and scrap it is handed, so the host can spawn
 * what was registered. There is no audio mixer here for FixMixerGroups to fix.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LethalLib.Modules
{
    public static class NetworkPrefabs
    {
        public static List<GameObject> registeredPrefabs { get; } = new List<GameObject>();

        public static void RegisterNetworkPrefab(GameObject prefab)
        {
            registeredPrefabs.Add(prefab);
        }
    }

    public static class Utilities
    {
        public static void FixMixerGroups(GameObject prefab)
        {
        }
    }

    public static class Levels
    {
        public enum LevelTypes
        {
            All
        }
    }

    public static class Items
    {
        public static List<(Item item, int rarity, Levels.LevelTypes levels)> scrapItems { get; } = new List<(Item, int, Levels.LevelTypes)>();

        public static void RegisterScrap(Item spawnableItem, int rarity, Levels.LevelTypes levelFlags)
        {
            scrapItems.Add((spawnableItem, rarity, levelFlags));
        }
    }
}
