// Stand-in for what Unity reads from and does on the device: Screen, Application, Handheld,
// AndroidJNI, Debug, PlayerPrefs (kept in a file), Resources (files beside the game), textures and
// sprites (a PNG's size, no pixels), ScreenCapture (a blank PNG). What the device does is printed,
// one tagged line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        internal static bool full;

        /// <summary>
        /// These are settable here, unlike Unity, where Screen.width and height are read-only;
        /// Host's screen command writes them.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 400f;
        public static int sleepTimeout { get; set; }

        public static bool fullScreen
        {
            get { return full; }
            set { if (value != full) Console.WriteLine("[screen] full screen " + (value ? "on" : "off")); full = value; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        /// <summary>Sent by Quit, after PlayerPrefs are saved.</summary>
        public static event Action quitting;

        /// <summary>The game's version, set in its build file.</summary>
        public static string version
        {
            get
            {
                var game = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "Assembly-CSharp");
                return game.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            }
        }

        /// <summary>PERSISTENT_DATA_PATH, where set, points it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "spot-the-differences");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }

        public static void Quit()
        {
            Console.WriteLine("[quit]");
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
    }

    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("[vibrate]"); }
    }

    /// <summary>The device answers android.os.Build$VERSION.SDK_INT with its API level.</summary>
    public static class AndroidJNI
    {
        public const int apiLevel = 33;

        public static IntPtr FindClass(string name) { return name == "android.os.Build$VERSION" ? (IntPtr)1 : IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return clazz == (IntPtr)1 && name == "SDK_INT" && sig == "I" ? (IntPtr)1 : IntPtr.Zero; }
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { return fieldID == (IntPtr)1 ? apiLevel : 0; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[error] " + message); }
        /// <summary>
        /// This prints only the message, unlike Unity, which logs the exception with its stack
        /// trace.
        /// </summary>
        public static void LogException(Exception exception) { Console.WriteLine("[error] " + exception.Message); }
    }

    /// <summary>Kept in memory, written by Save to a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        prefs[p[1]] = p[0] == "int" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                                    : p[0] == "float" ? (object)float.Parse(p[2], CultureInfo.InvariantCulture) : p[2];
                    }
                return prefs;
            }
        }

        internal static void Unload() { prefs = null; }

        static T Get<T>(string key, T defaultValue) { return Prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static void DeleteKey(string key) { Prefs.Remove(key); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Prefs.Select(p => (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + p.Key + "\t"
                + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
    }

    /// <summary>Loads the file of that name, any extension, under Resources beside the game.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            // Only TextAsset loads here; any other type gives null, unlike Unity, which loads
            // assets of every type.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) } as T;
        }
    }

    public enum TextureFormat { RGB24 = 3, ETC2_RGBA8 = 47 }

    public class Texture2D : Object
    {
        internal byte[] png;

        /// <summary>
        /// Format and mipChain are ignored and no pixel memory exists, unlike Unity's texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height;
        }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    /// <summary>Reads a PNG's size from its header; no pixels are decoded or drawn.</summary>
    public static class ImageConversion
    {
        static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG data is accepted, while Unity's LoadImage also reads JPG. Width and height
            // come from the IHDR fields at bytes 16 and 20.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            tex.width = BigEndian(data, 16);
            tex.height = BigEndian(data, 20);
            tex.png = data;
            return true;
        }

        /// <summary>The PNG the texture was loaded from, or a blank one of its size.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex) { return tex.png ?? BlankPng(tex.width, tex.height); }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

        internal static byte[] BlankPng(int width, int height)
        {
            var rows = new byte[(width * 3 + 1) * height];
            for (int i = 0; i < rows.Length; i++) rows[i] = i % (width * 3 + 1) == 0 ? (byte)0 : (byte)255;
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal)) z.Write(rows, 0, rows.Length);
            var png = new MemoryStream();
            png.Write(signature, 0, 8);
            Chunk(png, "IHDR", Be(width).Concat(Be(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] Be(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(Be(data.Length), 0, 4);
            s.Write(body, 0, body.Length);
            s.Write(Be((int)~crc), 0, 4);
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing is rendered: writes a blank PNG of the screen's size.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var path = Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, ImageConversion.BlankPng(Screen.width, Screen.height));
            Console.WriteLine("[screenshot] " + path);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Rect and pivot are ignored and the whole texture is kept, unlike Unity, which uses
            // only the rect's part of the texture.
            return new Sprite { texture = texture, name = "" };
        }
    }
}
