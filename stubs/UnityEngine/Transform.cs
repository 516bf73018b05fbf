// Stand-in for Unity's Transform (UnityEngine): a full position/rotation/scale hierarchy. Setting
// `parent` keeps the world placement; Translate moves in self space ignoring scale.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of a GameObject, relative to its parent.</summary>
    public sealed class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = new Vector3(1, 1, 1);

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : Quaternion.Multiply(_parent.rotation, _localRotation); }
            set { _localRotation = _parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(_parent.rotation), value); }
        }

        /// <summary>The parent; setting it keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return _parent; }
            set { EngineCore.SetParent(this, value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>Moves by (x, y, z) along the object's own axes, in world units (scale ignored).</summary>
        public void Translate(float x, float y, float z)
        {
            position = position + Quaternion.Rotate(rotation, new Vector3(x, y, z));
        }

        /// <summary>Rotates in self space: localRotation = localRotation * Euler(eulers).</summary>
        public void Rotate(Vector3 eulers)
        {
            _localRotation = Quaternion.Multiply(_localRotation, Quaternion.Euler(eulers));
        }

        /// <summary>World point to local point: the full inverse of the hierarchy's TRS.</summary>
        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = _parent == null ? world : _parent.InverseTransformPoint(world);
            p = Quaternion.Rotate(Quaternion.Inverse(_localRotation), p - _localPosition);
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }

        internal Vector3 TransformPoint(Vector3 local)
        {
            Vector3 scaled = new Vector3(local.x * _localScale.x, local.y * _localScale.y, local.z * _localScale.z);
            Vector3 p = _localPosition + Quaternion.Rotate(_localRotation, scaled);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        internal Vector3 lossyScale
        {
            get
            {
                if (_parent == null)
                {
                    return _localScale;
                }
                Vector3 s = _parent.lossyScale;
                return new Vector3(s.x * _localScale.x, s.y * _localScale.y, s.z * _localScale.z);
            }
        }

        /// <summary>Re-hangs this transform under newParent, keeping its world placement.</summary>
        internal void Reparent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                Vector3 ps = newParent.lossyScale;
                _localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            else
            {
                _localScale = worldScale;
            }
            rotation = worldRotation;
            position = worldPosition;
        }

        /// <summary>Divides by a scale; a zero scale axis (no inverse) counts as 1.</summary>
        private static float Div(float a, float b)
        {
            return b == 0 ? a : a / b;
        }
    }
}
