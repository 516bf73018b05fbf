// Stand-in for Unity's Resources and asset types (UnityEngine): files under Engine.ResourcesPath
// become TextAsset, Texture2D (size from the PNG header), AudioClip (length from the WAV header),
// prefab templates (text, one component a line), or whatever a type's FromResource builds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.Hosting;

namespace UnityEngine
{
    /// <summary>Loads assets by path (without extension) from the Resources folder; missing -> null.</summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null; // Unity's native side reads a null path as "" and finds nothing
            }
            (string, Type) key = (path, systemTypeInstance);
            if (_cache.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            Object loaded = Find(path, systemTypeInstance);
            if (loaded != null)
            {
                _cache[key] = loaded;
            }
            return loaded;
        }

        private static Object Find(string path, Type type)
        {
            string full = Path.Combine(Engine.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            List<string> files = new List<string>();
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == stem && Path.GetExtension(file) != ".meta")
                {
                    files.Add(file);
                }
            }
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                Object asset = LoadFile(file, type);
                if (asset != null)
                {
                    asset.name = stem;
                    return asset;
                }
            }
            return null;
        }

        private static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            // Only these four extensions give a TextAsset in this stub; Unity also imports other
            // text files, such as .csv, .html and .yaml, as TextAssets.
            if ((ext == ".txt" || ext == ".xml" || ext == ".json" || ext == ".bytes") && type.IsAssignableFrom(typeof(TextAsset)))
            {
                return new TextAsset(File.ReadAllBytes(file));
            }
            // Only .png gives a Texture2D in this stub, built from the width and height in the
            // header; Unity also imports .jpg and other image formats and keeps the pixels.
            if (ext == ".png" && type.IsAssignableFrom(typeof(Texture2D)))
            {
                byte[] header = new byte[24];
                using (FileStream s = File.OpenRead(file))
                {
                    s.ReadExactly(header, 0, 24);
                }
                return new Texture2D(BigEndian(header, 16), BigEndian(header, 20));
            }
            // Only .wav gives an AudioClip in this stub, with its length taken from the RIFF
            // chunks; Unity also imports formats such as .ogg and .mp3 and decodes their samples.
            if (ext == ".wav" && type.IsAssignableFrom(typeof(AudioClip)))
            {
                return new AudioClip(WavLength(File.ReadAllBytes(file)));
            }
            // In this stub a .prefab file is plain text with one component a line, read by
            // PrefabLine; Unity stores prefabs as serialized YAML objects and does not parse this
            // format.
            if (ext == ".prefab" && type.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(file), true);
                prefab.template = PrefabLine.Parse(File.ReadAllLines(file), file);
                return prefab;
            }
            // Unity has no such hook: in this stub any type with a public static
            // FromResource(string) returning the asked type can be loaded from a file of any other
            // extension.
            MethodInfo factory = type.GetMethod("FromResource", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (factory != null && type.IsAssignableFrom(factory.ReturnType))
            {
                return (Object)factory.Invoke(null, new object[] { file });
            }
            return null;
        }

        private static int BigEndian(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        /// <summary>Seconds of sound in a RIFF/WAVE file: data chunk size / byte rate.</summary>
        private static float WavLength(byte[] b)
        {
            int byteRate = 0;
            int at = 12;
            while (at + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, at, 4);
                int size = BitConverter.ToInt32(b, at + 4);
                if (id == "fmt " && at + 16 <= b.Length)
                {
                    byteRate = BitConverter.ToInt32(b, at + 16);
                }
                else if (id == "data")
                {
                    return byteRate > 0 ? (float)size / byteRate : 0;
                }
                at += 8 + size + (size & 1);
            }
            return 0;
        }
    }

    /// <summary>One component line of a prefab file: `TypeName field=value ...`.</summary>
    internal sealed class PrefabLine
    {
        internal string typeName;
        internal List<KeyValuePair<string, string>> settings = new List<KeyValuePair<string, string>>();

        internal static List<PrefabLine> Parse(string[] lines, string file)
        {
            List<PrefabLine> result = new List<PrefabLine>();
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
                {
                    continue;
                }
                List<string> tokens = Tokens(line);
                PrefabLine entry = new PrefabLine { typeName = tokens[0] };
                for (int i = 1; i < tokens.Count; i++)
                {
                    int eq = tokens[i].IndexOf('=');
                    if (eq <= 0)
                    {
                        throw new FormatException(file + ": expected field=value, got '" + tokens[i] + "'");
                    }
                    entry.settings.Add(new KeyValuePair<string, string>(tokens[i].Substring(0, eq), tokens[i].Substring(eq + 1)));
                }
                result.Add(entry);
            }
            return result;
        }

        /// <summary>Splits on spaces; a double-quoted part may hold spaces (quotes removed).</summary>
        private static List<string> Tokens(string line)
        {
            List<string> tokens = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        tokens.Add(current.ToString());
                    }
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                tokens.Add(current.ToString());
            }
            return tokens;
        }

        /// <summary>Sets the public fields or properties named by the line on target.</summary>
        internal void Apply(object target)
        {
            Type type = target.GetType();
            foreach (KeyValuePair<string, string> setting in settings)
            {
                FieldInfo field = type.GetField(setting.Key, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    field.SetValue(target, Convert(setting.Value, field.FieldType));
                    continue;
                }
                PropertyInfo property = type.GetProperty(setting.Key, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !property.CanWrite)
                {
                    throw new MissingMemberException(type.Name, setting.Key);
                }
                property.SetValue(target, Convert(setting.Value, property.PropertyType));
            }
        }

        private static object Convert(string text, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>A component type (or GameObject) found by simple name in the loaded assemblies.</summary>
        internal Type ResolveType()
        {
            if (_types.TryGetValue(typeName, out Type found))
            {
                return found;
            }
            if (typeName == "GameObject")
            {
                found = typeof(GameObject);
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (found != null)
                {
                    break;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == typeName && typeof(Component).IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
            }
            if (found == null)
            {
                throw new TypeLoadException("prefab component type not found: " + typeName);
            }
            _types[typeName] = found;
            return found;
        }
    }

    /// <summary>A text file (.txt, .xml, .json) from Resources.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }
    }

    /// <summary>A texture: only its size is kept (no pixels).</summary>
    public class Texture2D : Object
    {
        private readonly int _width;
        private readonly int _height;

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width
        {
            get { return _width; }
        }

        public int height
        {
            get { return _height; }
        }
    }

    /// <summary>A part of a texture drawn by a SpriteRenderer (100 pixels per unit).</summary>
    public class Sprite : Object
    {
        internal Texture2D texture;
        internal Rect rect;
        internal Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = pivot;
            sprite.name = texture == null ? "" : texture.name;
            return sprite;
        }
    }

    /// <summary>A sound: its name and length in seconds (no samples).</summary>
    public class AudioClip : Object
    {
        private readonly float _length;

        internal AudioClip(float length)
        {
            _length = length;
        }

        public float length
        {
            get { return _length; }
        }
    }
}
