// Stand-in for Unity (Transform, RectTransform), written for this project from the scripts' calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        internal void ReplaceOf(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            mParent = old.mParent;
            if (mParent != null)
                mParent.mChildren[mParent.mChildren.IndexOf(old)] = this;
            foreach (var child in old.mChildren)
            {
                child.mParent = this;
                mChildren.Add(child);
            }
        }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }

        public int childCount { get { return mChildren.Count; } }

        public int GetChildCount() { return mChildren.Count; }

        public Transform GetChild(int index) { return mChildren[index]; }

        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == mParent)
                return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (mParent != null)
                mParent.mChildren.Remove(this);
            else
                PlayerLoop.RemoveRoot(gameObject);
            mParent = newParent;
            if (mParent != null)
                mParent.mChildren.Add(this);
            else if (!gameObject.mIsAsset)
                PlayerLoop.AddRoot(gameObject);
            // Only position and rotation are carried over here, so localScale stays as it was;
            // Unity's SetParent with worldPositionStays also changes localScale to keep the world
            // scale.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (wasActive != gameObject.activeInHierarchy && !gameObject.mIsAsset)
                PlayerLoop.ActiveChanged(gameObject, !wasActive);
        }

        public void DetachChildren()
        {
            foreach (var child in mChildren.ToArray())
                child.SetParent(null, true);
        }

        // Finds a descendant by a path of child names, "a/b/c".
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (var child in t.mChildren)
                {
                    if (child.name == part && !child.mDestroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, whereas Unity reorders it among the scene's root
            // objects.
            if (mParent == null)
                return;
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(Mathf.Clamp(index, 0, mParent.mChildren.Count), this);
        }

        public Vector3 lossyScale
        {
            // Scales are multiplied axis by axis here, ignoring rotation; Unity's lossyScale also
            // takes the parents' rotations into account, so the two differ under a rotated parent
            // with non-uniform scale.
            get { return mParent == null ? localScale : Scale(mParent.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : Mul(mParent.rotation, localRotation); }
            set { localRotation = mParent == null ? value : Mul(Inverse(mParent.rotation), value); }
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

        public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }

        internal Vector3 TransformPoint(Vector3 point) { return position + rotation * Scale(lossyScale, point); }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
                localRotation = Mul(localRotation, q);
            else
                rotation = Mul(q, rotation);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = Mul(q, rotation);
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0)
                rotation = Quaternion.LookRotation(dir);
        }

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here anchoredPosition is just localPosition's x and y, with anchors and pivot ignored,
        /// whereas Unity measures it from the anchors.
        /// </summary>
        public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The rect takes its size from sizeDelta alone; in Unity, stretched anchors (anchorMin not
        /// equal to anchorMax) also add a share of the parent's size.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
