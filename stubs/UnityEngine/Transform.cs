// Stand-in for the Unity engine, not the real one: Transform and RectTransform, written from the
// project's callers and Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its own parent and child lists and works out world values from the local ones on each
    /// read. Unlike Unity, eulerAngles here cannot be set, and TransformPoint,
    /// InverseTransformPoint and the lossy scale are not public.
    /// </summary>
    public class Transform : Component
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = new Vector3(1, 1, 1);
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        /// <summary>
        /// Keeps the world position, rotation and scale, as Unity does by default; with
        /// worldPositionStays false the local ones are kept instead.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (!worldPositionStays)
            {
                Attach(parent);
                Scene.Refresh(gameObject);
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale();
            Attach(parent);
            position = worldPosition;
            rotation = worldRotation;
            Vector3 parentScale = parent == null ? new Vector3(1, 1, 1) : parent.LossyScale();
            m_LocalScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            Scene.Refresh(gameObject);
        }

        /// <summary>
        /// Moves this object under parent (or to the scene's roots) with its local values kept.
        /// </summary>
        internal void Attach(Transform parent)
        {
            Detach();
            parentTransform = parent;
            if (parent == null)
            {
                Scene.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
        }

        internal void Detach()
        {
            if (parentTransform == null)
            {
                Scene.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Each '/'-separated part names a direct child exactly; inactive children count.
        /// </summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }

            Transform found = this;
            foreach (string part in n.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// Through this transform's and its parents' scale and rotation, without position.
        /// </summary>
        public Vector3 TransformVector(Vector3 vector)
        {
            vector = m_LocalRotation * Multiply(vector, m_LocalScale);
            return parentTransform == null ? vector : parentTransform.TransformVector(vector);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            if (parentTransform != null)
            {
                vector = parentTransform.InverseTransformVector(vector);
            }
            return Divide(Quaternion.Inverse(m_LocalRotation) * vector, m_LocalScale);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            point = m_LocalRotation * Multiply(point, m_LocalScale) + m_LocalPosition;
            return parentTransform == null ? point : parentTransform.TransformPoint(point);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null)
            {
                point = parentTransform.InverseTransformPoint(point);
            }
            return Divide(Quaternion.Inverse(m_LocalRotation) * (point - m_LocalPosition), m_LocalScale);
        }

        private Vector3 LossyScale()
        {
            Vector3 scale = parentTransform == null ? new Vector3(1, 1, 1) : parentTransform.LossyScale();
            return Multiply(scale, m_LocalScale);
        }

        private static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta;
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>
        /// The x and y of the local position.
        /// </summary>
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchors' reference point, not the parent's
            // pivot, so the two agree only when that point sits at the pivot; this stub has no
            // anchors.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The rect in local space, placed by the pivot.
        /// </summary>
        public Rect rect
        {
            // Unity adds the distance between the anchors to sizeDelta, so this size matches Unity
            // only when both anchors are at one point.
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Screen space is taken as world space here, so the camera is not used.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 point = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = new Vector2(point.x, point.y);
            // Unity returns false when the screen ray misses the rectangle's plane; this stub
            // always returns true.
            return true;
        }
    }
}
