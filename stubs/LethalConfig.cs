/*
 * Stand-in for LethalConfig: keeps and prints the icon and description the plug-in hands it.
 */
using System;
using UnityEngine;

namespace LethalConfig
{
    public static class LethalConfigManager
    {
        public static Sprite ModIcon { get; private set; }
        public static string ModDescription { get; private set; }

        public static void SetModIcon(Sprite sprite)
        {
            ModIcon = sprite;
            Console.WriteLine($"[LethalConfig] icon: {sprite.name}");
        }

        public static void SetModDescription(string description)
        {
            ModDescription = description;
            Console.WriteLine($"[LethalConfig] description: {description}");
        }
    }
}
