// Part of the engine stand-in (stands in for the game engine's assets, Resources and built-in media components): plain, headless; written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The assets a scene would ship: Resources.Load(path) returns what is registered under the path.</summary>
    public static class Prefabs
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        /// <summary>A GameObject is taken out of the scene (no parent, never active in it, not updated, not a root); register it before adding components so nothing wakes.</summary>
        public static void Register(string path, Object asset)
        {
            registry[path] = asset;
            if (asset is GameObject go && !go.isAsset)
            {
                go.transform.Attach(null);
                go.isAsset = true;
                EngineLoop.RefreshTree(go);
            }
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        /// <summary>The registered asset; else an AudioClip placeholder for "sound/..." paths, else null.</summary>
        public static Object Load(string path)
        {
            if (Prefabs.registry.TryGetValue(path, out Object asset))
            {
                return asset;
            }
            return path.StartsWith("sound/", StringComparison.Ordinal) ? Placeholder(path, typeof(AudioClip)) : null;
        }

        /// <summary>The registered asset (a component type gives the prefab's component); a missing non-GameObject asset is a blank placeholder named after the last path part.</summary>
        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            if (Prefabs.registry.TryGetValue(path, out Object asset))
            {
                return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent<T>() : asset as T;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                return Load(path) as T;
            }
            return (T)Placeholder(path, type);
        }

        private static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (!placeholders.TryGetValue(key, out Object placeholder))
            {
                placeholder = (Object)Activator.CreateInstance(type);
                placeholder.name = path.Substring(path.LastIndexOf('/') + 1);
                placeholders[key] = placeholder;
            }
            return placeholder;
        }
    }

    /// <summary>Art is missing: a sprite is a blank placeholder with a name.</summary>
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class RenderTexture : Object
    {
        public int width = 256;
        public int height = 256;

        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>A plain orthographic camera: the screen's height spans 2 * orthographicSize world units around the camera's position.</summary>
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        public float orthographicSize = 5;

        public Camera()
        {
            all.Add(this);
        }

        /// <summary>The first enabled camera in the scene tagged "MainCamera", else the first enabled one.</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                Camera first = null;
                foreach (Camera c in all)
                {
                    if (c.enabled && c.gameObject.activeInHierarchy)
                    {
                        if (c.gameObject.tag == "MainCamera")
                        {
                            return c;
                        }
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        private float UnitsPerPixel
        {
            get { return 2 * orthographicSize / pixelHeight; }
        }

        /// <summary>z of the point is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (point.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (point.y - pixelHeight / 2f) * UnitsPerPixel, c.z + point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 c = transform.position;
            return new Vector3((point.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (point.y - c.y) / UnitsPerPixel + pixelHeight / 2f, point.z - c.z);
        }
    }

    /// <summary>Headless sound: it keeps what would play (clip, loop, volume, playing) without making any.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>
    /// No animation clips exist here: the scene sets what a state's clip would carry (SetClip: its length and the method
    /// of its end event). Play records the state; once its length has passed in game time, the end event's method is
    /// sent to the object's components with the state's name, as an animation event is.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, KeyValuePair<float, string>> clips = new Dictionary<string, KeyValuePair<float, string>>();
        private float playedAt;
        private bool playing;

        public string state { get; private set; }

        public void SetClip(string stateName, float length, string endEvent)
        {
            clips[stateName] = new KeyValuePair<float, string>(length, endEvent);
        }

        public void Play(string stateName)
        {
            state = stateName;
            playedAt = Time.time;
            playing = true;
        }

        private void Update()
        {
            if (!playing || !clips.TryGetValue(state, out KeyValuePair<float, string> clip) || Time.time - playedAt < clip.Key)
            {
                return;
            }
            playing = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = mb.GetType().GetMethod(clip.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { typeof(string) }, null);
                try
                {
                    method?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, new object[] { state }, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scripts import this namespace but call nothing of it: the scene is one, built by the start code.</summary>
    public static class SceneManager
    {
    }
}
