// Part of the engine stand-in (stands in for the scene file that would fill the scripts' object references): plain, headless.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneWiring
    {
        /// <summary>
        /// Fills the empty object references of every project component in root's subtree (inactive ones too, and the
        /// children it creates): public or [SerializeField] fields (not [HideInInspector]) of type GameObject, Transform,
        /// RectTransform or a component type. A component type found on the object itself (another component) or on an
        /// ancestor gives that one; else a new child named after the field carries it (GameObject/Transform fields get a
        /// plain child). Arrays and lists are left alone. New children wake only once the whole subtree is wired.
        /// </summary>
        public static void Wire(GameObject root)
        {
            List<GameObject> created = new List<GameObject>();
            Queue<GameObject> queue = new Queue<GameObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                GameObject go = queue.Dequeue();
                foreach (Component c in go.components.ToArray())
                {
                    WireComponent(c, created);
                }
                foreach (Transform child in go.transform.children)
                {
                    queue.Enqueue(child.gameObject);
                }
            }
            foreach (GameObject go in created)
            {
                go.SetActive(true);
            }
        }

        private static void WireComponent(Component c, List<GameObject> created)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = c.GetType(); t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    Type type = f.FieldType;
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(HideInInspector), false)
                        || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                        || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    f.SetValue(c, Resolve(c, f.Name, type, created));
                }
            }
        }

        private static object Resolve(Component owner, string name, Type type, List<GameObject> created)
        {
            bool plain = type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type);
            if (!plain)
            {
                for (Transform t = owner.transform; (object)t != null; t = t.parentTransform)
                {
                    foreach (Component other in t.gameObject.components)
                    {
                        if (other != owner && type.IsInstanceOfType(other))
                        {
                            return other;
                        }
                    }
                }
                if (type.IsAbstract)
                {
                    return null;
                }
            }
            GameObject child = new GameObject(name);
            child.SetActiveRaw(false);
            child.transform.SetParent(owner.transform, false);
            created.Add(child);
            if (type == typeof(GameObject))
            {
                return child;
            }
            return plain ? child.transform : child.AddComponent(type);
        }
    }
}
