// Stand-in for the rest of the Unity engine the scripts use: logging, input, resources, JSON, scenes, rendering and device components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Messages are printed only when the environment variable UNITY_LOG is "1", and errors
        /// print just like plain logs, whereas Unity always logs and marks errors as errors.
        /// </summary>
        static void Write(object message)
        {
            if (Environment.GetEnvironmentVariable("UNITY_LOG") == "1")
            {
                Console.WriteLine(message);
            }
        }

        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogError(object message)
        {
            Write(message);
        }
    }

    public enum KeyCode
    {
        None,
        M
    }

    public static class Input
    {
        static bool tap;
        static HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && tap;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        // Host side: GetMouseButtonDown(0) is true during the next frame only.
        public static void Tap()
        {
            tap = true;
        }

        // Host side: GetKey(key) answers down until changed.
        public static void Hold(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void Clear()
        {
            tap = false;
        }
    }

    public static class Application
    {
        static string path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
        public static int targetFrameRate = -1;

        /// <summary>
        /// Unlike Unity, where this path is read-only, here it can be set, and reading it creates
        /// the folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(path);
                return path;
            }
            set { path = value; }
        }
    }

    public static class Handheld
    {
        public static int VibrateCount;

        public static void Vibrate()
        {
            VibrateCount++;
        }
    }

    public static class Social
    {
        public static List<long> ReportedScores = new List<long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            ReportedScores.Add(score);
            callback?.Invoke(true);
        }
    }

    public class AndroidJavaObject
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public static class ColorUtility
    {
        /// <summary>
        /// Unity also accepts three- and four-digit hex and named colors such as "red"; this stub
        /// takes only six or eight hex digits, with or without '#'.
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color();
            string hex = htmlString.TrimStart('#');
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, null, out uint v))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                v = v << 8 | 0xFF;
            }
            color = new Color((v >> 24) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.all)
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c && c.enabled && g.tag == "MainCamera" && g.InScene && g.activeInHierarchy)
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public bool overrideSorting;
        public string sortingLayerName = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public List<string> Triggers = new List<string>();

        /// <summary>
        /// Only SetTrigger does anything here, recording the name; ResetTrigger, SetBool and Play
        /// change no state, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        public void Play(string stateName)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public int playCount;

        public void Play()
        {
            playCount++;
        }
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Texture2D mainTexture;

        public Material(Shader shader)
        {
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Host side: registers an asset under a path; a GameObject becomes a prefab, out of the scene.
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject g)
            {
                Object.MakeAsset(g);
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (File.Exists(file + ".json") && type.IsAssignableFrom(typeof(TextAsset)))
            {
                return new TextAsset { name = name, text = File.ReadAllText(file + ".json") };
            }
            if (File.Exists(file + ".png"))
            {
                byte[] b = File.ReadAllBytes(file + ".png");
                Texture2D texture = new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) { name = name };
                if (type == typeof(Sprite))
                {
                    return new Sprite { texture = texture, name = name };
                }
                if (type.IsInstanceOfType(texture))
                {
                    return texture;
                }
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also serializes public properties, which Unity's JsonUtility skips, so the
        /// JSON can differ from Unity's.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pending;

        // Host side: the code that builds a scene's objects.
        public static void Register(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Unity finishes a LoadScene on the next frame; here the old roots are destroyed and the
        /// new scene is built and awakened before the call returns.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject g in Host.all.ToArray())
            {
                if (g.InScene && g.rt.parentT is null)
                {
                    Object.Destroy(g);
                }
            }
            Host.building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                Host.building = false;
            }
            Host.AwakeAll();
        }

        public static void LoadSceneAsync(string name)
        {
            pending = name;
        }

        internal static void LoadPending()
        {
            if (pending != null)
            {
                string name = pending;
                pending = null;
                LoadScene(name);
            }
        }
    }
}
