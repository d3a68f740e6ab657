/*
 * Stand-in for the Unity engine: plain objects with no renderer, sound or physics. AddComponent
 * runs Awake as Unity does, AssetBundle reads the placeholder bundle (a text file of asset names
 * and prefab layout, no art), and a sound played prints one line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class ScriptableObject : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Only Awake runs here; Unity also calls OnEnable, then Start and Update on its own, which
        /// the host and tests call by hand.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)components.Find(c => c is T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Here the child only joins the new parent's list; Unity also takes it out of its old
        /// parent.
        /// </summary>
        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }

        /// <summary>
        /// Walks child objects by name, one path part at a time; null when a part is missing.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (var part in path.Split('/'))
            {
                found = found?.children.Find(c => c.gameObject.name == part);
            }
            return found;
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Reading material here gives the stored object; Unity gives the renderer its own copy,
        /// named with an " (Instance)" suffix.
        /// </summary>
        public Material material { get; set; }
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Console.WriteLine($"[sound] {clip.name} at volume {volumeScale.ToString(CultureInfo.InvariantCulture)}");
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Three decimals here; Unity's Vector3.ToString prints fewer.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F3}, {1:F3}, {2:F3})", x, y, z);
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Read live on every access; Unity's Time.time stays fixed through each frame.
        /// </summary>
        public static float time => (float)clock.Elapsed.TotalSeconds;
    }

    /// <summary>
    /// Reads the placeholder bundle: a line `asset NAME` for each asset, then for a prefab the asset
    /// holds, lines `FIELD CHILD-PATH COMPONENT` (`.` is the prefab's root) that build its layout.
    /// </summary>
    public class AssetBundle
    {
        private readonly Dictionary<string, List<string[]>> assets = new Dictionary<string, List<string[]>>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
                return null;
            var bundle = new AssetBundle();
            List<string[]> layout = null;
            foreach (var line in File.ReadAllLines(path))
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "asset")
                    bundle.assets[words[1]] = layout = new List<string[]>();
                else if (words.Length == 3)
                    layout.Add(words);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out var layout))
                return null;
            var asset = Activator.CreateInstance<T>();
            asset.name = Path.GetFileNameWithoutExtension(name);
            foreach (var words in layout)
            {
                var field = typeof(T).GetField(words[0]);
                var prefab = (GameObject)field.GetValue(asset) ?? new GameObject(asset.name);
                field.SetValue(asset, prefab);
                var target = prefab.transform;
                foreach (var part in words[1] == "." ? new string[0] : words[1].Split('/'))
                {
                    var child = target.Find(part);
                    if (child == null)
                    {
                        child = new GameObject(part).transform;
                        child.SetParent(target);
                    }
                    target = child;
                }
                target.gameObject.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + words[2], true));
            }
            return asset;
        }
    }
}
