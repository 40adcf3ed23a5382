// Stand-in for Unity's core types (UnityEngine): math, time, input, logging, application, assets and saved preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    /// <summary>
    /// Game time moves only as the host runs frames.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode { D, J, K, M, W, LeftShift, LeftControl, LeftAlt }

    /// <summary>
    /// The host moves the mouse; there is no keyboard, so no key is ever down.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public static class Application
    {
        /// <summary>
        /// The game's data folder; the host sets it.
        /// </summary>
        public static string dataPath = "Assets";
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public static class Resources
    {
        /// <summary>
        /// Loads an asset under Assets/Resources by its path without extension; an asset read from text imports itself.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null || !typeof(ScriptableObject).IsAssignableFrom(typeof(T))) return null;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileName(path);
            (asset as ScriptableObject).import(File.ReadAllText(file));
            return asset;
        }
    }

    public static class JsonUtility
    {
        // Public fields, as Unity's serializer writes and reads them.
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    /// <summary>
    /// Keys are kept in a file in the folder the host sets, so they survive a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        static string saveFolder = ".";
        static Dictionary<string, string> keys;

        public static string folder { get { return saveFolder; } set { saveFolder = value; keys = null; } }
        static string file => Path.Combine(saveFolder, "PlayerPrefs.json");
        static Dictionary<string, string> data => keys ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static bool HasKey(string key) => data.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => data.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => data.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            data[key] = value;
            Directory.CreateDirectory(saveFolder);
            File.WriteAllText(file, JsonSerializer.Serialize(data));
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Stand-in for the asset importer: reads the asset from its file's text.
        /// </summary>
        internal protected virtual void import(string text) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D black;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public static Texture2D blackTexture => black ??= new Texture2D(4, 4);

        /// <summary>
        /// Reads a PNG's size from its header; other bytes fail.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class Material : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class CanvasRenderer : Component { }

    /// <summary>
    /// No clips are played: it remembers the state played on each layer and the triggers set.
    /// </summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<int, string> states = new Dictionary<int, string>();
        public readonly HashSet<string> triggers = new HashSet<string>();

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => states[Math.Max(layer, 0)] = stateName;
        public void SetTrigger(string name) => triggers.Add(name);
        public void StopPlayback() { }
    }

    /// <summary>
    /// Nothing is drawn, so screen and world points are the same.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main => SceneRunner.all<Camera>().FirstOrDefault(c => c.enabled);
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
