// Stand-in for the Unity engine, a host that is not rebuilt: only the members that the two scripts
// call, and what the example program needs to play the engine's part.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Calls the method only on this component, unlike Unity, which calls it on every
        /// MonoBehaviour of the GameObject. A missing method is skipped silently here, where Unity
        /// logs an error.
        /// </summary>
        public void SendMessage(string methodName)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo method = GetType().GetMethod(methodName, flags);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        private List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour)
            {
                // Only Awake is called; unlike Unity, Start is never called, so the host sends it
                // itself.
                component.SendMessage("Awake");
            }
            return component;
        }
    }

    public class Transform : Component
    {
        private List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Unlike Unity, the transform is not removed from a former parent's child list.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Resources
    {
        // Finds Assets/Resources/<path>.<any extension> in the program's folder, as Unity finds an
        // asset by its path without the extension.
        public static Object Load(string path)
        {
            string folder = Path.Combine(System.AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            switch (file == null ? null : Path.GetExtension(file))
            {
                case ".txt":
                    return new TextAsset { name = path, text = File.ReadAllText(file) };
                case ".png":
                    return new Sprite { name = path };
                case ".wav":
                    return new AudioClip { name = path };
                default:
                    return null;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    /// <summary>
    /// Values live only in memory and are lost when the process ends, unlike Unity, which saves
    /// them to disk.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        // The host sets the key that goes down in a frame, and None after it.
        public static KeyCode keyDown = KeyCode.None;

        public static bool GetKeyDown(KeyCode key)
        {
            return key == keyDown;
        }
    }

    public static class Application
    {
        public static string bundleIdentifier = "com.example.game";

        // Set by Quit; the host ends once it sees it.
        public static bool quitting;

        public static void Quit()
        {
            quitting = true;
        }

        public static void OpenURL(string url)
        {
            System.Console.WriteLine("Open URL (no browser here): " + url);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host builds the scene of the index that it is handed.
        public static System.Action<int> loader;

        /// <summary>
        /// The scene is built at once inside this call, unlike Unity, which loads it at the next
        /// frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            loader(sceneBuildIndex);
        }
    }
}
