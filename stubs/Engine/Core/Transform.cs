// Part of the engine stand-in (stands in for the game engine's Transform and RectTransform): plain, headless; written from the calls in src/.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The hierarchy and plain placement values. World values are kept simple: position is localPosition plus the
    /// parents' positions, rotation is the parents' rotations times localRotation; scale does not enter either.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return (object)parentTransform == null ? localPos : parentTransform.position + localPos; }
            set { localPos = (object)parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        /// <summary>Setting the parent keeps the world position (as SetParent(p, true)).</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>The child of that name; "a/b" goes down several levels. Null when missing.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if ((object)t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == parentTransform)
            {
                return;
            }
            for (Transform t = p; (object)t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: '" + name + "' cannot become a child of its own subtree.");
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
            }
            EngineLoop.RefreshTree(gameObject);
        }

        /// <summary>Moves the node without any callbacks; a new root goes to the end of the scene's roots.</summary>
        internal void Attach(Transform p)
        {
            if ((object)parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if ((object)p != null)
            {
                p.children.Add(this);
            }
            else
            {
                EngineLoop.objects.Remove(gameObject);
                EngineLoop.objects.Add(gameObject);
            }
        }

        public void SetAsLastSibling()
        {
            if ((object)parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        /// <summary>foreach runs over a snapshot of the children, so the loop body may reparent or destroy them.</summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void CopyPlacement(Transform from)
        {
            localPos = from.localPos;
            localRot = from.localRot;
            localScl = from.localScl;
            if (this is RectTransform to && from is RectTransform rt)
            {
                to.sizeDelta = rt.sizeDelta;
            }
        }
    }

    /// <summary>Every object's transform. anchoredPosition is the x/y of localPosition; the rect is sizeDelta around a centred pivot.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
