// Stand-in for Unity: objects, components, scenes and the message loop that a host program drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// In Unity, a component's name is its GameObject's name; in this stub it is a separate
        /// field that stays null unless set.
        /// </summary>
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            Copy(original as GameObject ?? ((Component)(Object)original).gameObject, parent, map);
            foreach (var c in map.Values.OfType<Component>())
            {
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out var copy))
                            f.SetValue(c, copy);
                        else if (v is Events.UnityEvent)
                            f.SetValue(c, new Events.UnityEvent());
                    }
                }
            }
            foreach (var b in map.Values.OfType<MonoBehaviour>())
                Engine.Send(b, "Awake");
            return (T)map[original];
        }

        private static void Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeSelf = g.activeSelf };
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.SetParent(parent);
            c.transform.localPosition = g.transform.localPosition;
            c.transform.localRotation = g.transform.localRotation;
            foreach (var comp in g.components.Skip(1))
            {
                var cc = (Component)comp.MemberwiseClone();
                cc.gameObject = c;
                c.components.Add(cc);
                map[comp] = cc;
            }
            for (int i = 0; i < g.transform.childCount; i++)
                Copy(g.transform.GetChild(i).gameObject, c.transform, map);
        }

        /// <summary>
        /// Unity's Destroy also accepts components and assets; this stub casts to GameObject, so
        /// any other object throws an InvalidCastException.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyed.Add((GameObject)obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity calls OnEnable or OnDisable when the active state changes; this stub only sets the
        /// flag.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Unity's GetComponentInChildren skips inactive objects by default; this stub also
        /// searches inactive ones.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class
        {
            var c = GetComponent<T>();
            for (int i = 0; c == null && i < transform.childCount; i++)
                c = transform.GetChild(i).GetComponentInChildren<T>();
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// Unity applies the parent's rotation and scale; this stub only adds the parents'
        /// positions.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        // As in Unity, a new parent keeps the world position.
        public Transform parent
        {
            get { return parentTransform; }
            set { var p = position; SetParent(value); position = p; }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void DetachChildren()
        {
            foreach (var child in children.ToList())
                child.parent = null;
        }

        /// <summary>
        /// Unity's SetParent(parent) keeps the world position by default; this stub keeps the local
        /// position.
        /// </summary>
        internal void SetParent(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    public class HideInInspector : Attribute
    {
    }

    // The player loop, run by the host one frame at a time.
    public static class Engine
    {
        public static List<GameObject> scene = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();
        internal static string sceneToLoad;

        public static void Frame(float deltaTime)
        {
            Flush();
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> live;
            while ((live = scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()).Exists(b => !b.started))
            {
                foreach (var b in live.Where(b => !b.started))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in live.Where(b => b.gameObject.activeInHierarchy))
                Send(b, "Update");
            Input.keysDown.Clear();
            Flush();
        }

        // Ends the frame: destroys what was destroyed during it, then loads the scene asked for.
        public static void Flush()
        {
            foreach (var g in destroyed)
            {
                g.transform.SetParent(null);
                Prefab(g);
            }
            destroyed.Clear();
            if (sceneToLoad != null)
            {
                scene.Clear();
                SceneManagement.SceneManager.builders[sceneToLoad]();
                sceneToLoad = null;
                foreach (var b in scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                    Send(b, "Awake");
            }
        }

        // Takes an object and its children out of the scene, to serve as a prefab.
        public static void Prefab(GameObject g)
        {
            scene.Remove(g);
            for (int i = 0; i < g.transform.childCount; i++)
                Prefab(g.transform.GetChild(i).gameObject);
        }

        public static void Send(GameObject g, string message)
        {
            foreach (var c in g.components.ToList())
                Send(c, message);
        }

        public static void Send(Component c, string message)
        {
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(c, null);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Input
    {
        public static HashSet<string> keysDown = new HashSet<string>();
        public static Vector3 mousePosition;

        public static bool GetKeyDown(string name)
        {
            return keysDown.Contains(name);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the process, whereas Unity writes PlayerPrefs to
        /// persistent storage.
        /// </summary>
        private static Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }

    public static class Application
    {
        public static bool quitRequested;

        /// <summary>
        /// Unity's Quit closes the player; this stub only sets quitRequested.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static void LoadScene(string name)
        {
            Engine.sceneToLoad = name;
        }
    }
}
