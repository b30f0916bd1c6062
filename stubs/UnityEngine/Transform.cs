// Stand-in for UnityEngine's Transform and RectTransform, written from their callers: the hierarchy with
// local and world pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => _parent == null ? localScale : Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == _parent) return;
            var pos = position;
            var rot = rotation;
            _parent?.children.Remove(this);
            _parent = newParent;
            _parent?.children.Add(this);
            // Only world position and rotation are kept; Unity also adjusts localScale so that the
            // world scale stays the same.
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    /// <summary>
    /// Adds nothing to Transform, while Unity's RectTransform also carries anchors, pivot and size.
    /// </summary>
    public class RectTransform : Transform { }
}
