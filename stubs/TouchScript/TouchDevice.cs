// Host-side touch device (no TouchScript counterpart; it plays the touch screen and TouchScript's
// input processing). A touch lands on the first object with an active Collider2D at or under the
// target and reaches the gestures on that object and its parents. Prints `[touch] ...` when a touch
// does not land.
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    public static class TouchDevice
    {
        private static List<Gesture> _gestures;
        private static Vector3 _start;
        private static Vector3 _position;
        private static bool _moved;

        /// <summary>
        /// Touches down at the target's world position. Returns false when the touch does not land:
        /// touch is off, nothing under the target has a collider, or a touch layer ahead swallows it.
        /// </summary>
        public static bool Down(GameObject target)
        {
            if (_gestures != null)
                Up();
            if (!TouchManager.Instance.Enabled)
            {
                System.Console.WriteLine("[touch] dropped");
                return false;
            }
            var hit = target == null ? null : FindCollider(target.transform);
            if (hit == null)
            {
                System.Console.WriteLine("[touch] nothing to touch on " + (target == null ? "null" : target.name));
                return false;
            }
            if (Swallowed(hit.gameObject.layer))
            {
                System.Console.WriteLine("[touch] swallowed");
                return false;
            }

            _gestures = new List<Gesture>();
            for (var t = hit.transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<Gesture>())
                    if (g.enabled)
                        _gestures.Add(g);
            _start = _position = target.transform.position;
            _moved = false;
            foreach (var g in Live())
                g.ScreenPosition = ToScreen(_position);
            foreach (var g in Live())
                if (g is PressGesture)
                    g.SetState(Gesture.GestureState.Ended);
            return true;
        }

        /// <summary>
        /// Moves the finger to a world point (x and y; the depth stays). Taps fail on the first move;
        /// pans begin (if their threshold axis allows) and then change on each move.
        /// </summary>
        public static void MoveTo(Vector3 world)
        {
            if (_gestures == null)
                return;
            var next = new Vector3(world.x, world.y, _position.z);
            if (next.x == _position.x && next.y == _position.y)
                return;
            var previous = _position;
            _position = next;
            _moved = true;
            var total = _position - _start;
            foreach (var g in Live())
            {
                g.ScreenPosition = ToScreen(_position);
                if (g is TapGesture && g.State == Gesture.GestureState.Possible)
                    g.SetState(Gesture.GestureState.Failed);
                var pan = g as SimplePanGesture;
                if (pan == null)
                    continue;
                var parent = pan.transform.parent;
                pan.LocalDeltaPosition = parent == null ? _position - previous
                    : parent.InverseTransformPoint(_position) - parent.InverseTransformPoint(previous);
                if (pan.State == Gesture.GestureState.Began || pan.State == Gesture.GestureState.Changed)
                    pan.SetState(Gesture.GestureState.Changed);
                else if (pan.State == Gesture.GestureState.Possible && AlongAxis(pan.ThresholdAxis, total))
                    pan.SetState(Gesture.GestureState.Began);
            }
        }

        /// <summary>
        /// Lifts the finger: releases end, an unmoved touch taps, begun pans end; then every gesture
        /// the touch reached goes back to Possible.
        /// </summary>
        public static void Up()
        {
            if (_gestures == null)
                return;
            foreach (var g in Live())
                if (g is ReleaseGesture)
                    g.SetState(Gesture.GestureState.Ended);
            foreach (var g in Live())
                if (g is TapGesture && !_moved)
                    g.SetState(Gesture.GestureState.Ended);
            foreach (var g in Live())
                if (g is SimplePanGesture && (g.State == Gesture.GestureState.Began || g.State == Gesture.GestureState.Changed))
                    g.SetState(Gesture.GestureState.Ended);
            foreach (var g in Live())
                if (g.State != Gesture.GestureState.Possible)
                    g.SetState(Gesture.GestureState.Possible);
            _gestures = null;
        }

        /// <summary>
        /// The reached gestures that are still alive (a handler may destroy one).
        /// </summary>
        private static List<Gesture> Live()
        {
            return _gestures.FindAll(g => g != null);
        }

        private static Collider2D FindCollider(Transform t)
        {
            if (!t.gameObject.activeInHierarchy)
                return null;
            var collider = t.GetComponent<Collider2D>();
            if (collider != null && collider.enabled)
                return collider;
            for (int i = 0; i < t.childCount; i++)
            {
                collider = FindCollider(t.GetChild(i));
                if (collider != null)
                    return collider;
            }
            return null;
        }

        /// <summary>
        /// The first active layer that has a collider decides: its camera draws the layer or the
        /// touch is swallowed.
        /// </summary>
        private static bool Swallowed(int layer)
        {
            foreach (var touchLayer in TouchManager.Instance.Layers)
            {
                if (touchLayer == null || !touchLayer.enabled || !touchLayer.gameObject.activeInHierarchy)
                    continue;
                var collider = touchLayer.GetComponent<Collider2D>();
                if (collider == null || !collider.enabled)
                    continue;
                var camera = touchLayer.GetComponent<Camera>();
                return camera == null || (camera.cullingMask & (1 << layer)) == 0;
            }
            return false;
        }

        private static bool AlongAxis(SimplePanGesture.Axis? axis, Vector3 move)
        {
            if (axis == SimplePanGesture.Axis.OnlyX)
                return Mathf.Abs(move.x) > Mathf.Abs(move.y);
            if (axis == SimplePanGesture.Axis.OnlyY)
                return Mathf.Abs(move.y) > Mathf.Abs(move.x);
            return true;
        }

        private static Vector2 ToScreen(Vector3 world)
        {
            var camera = Camera.main;
            var origin = camera == null ? Vector3.zero : camera.transform.position;
            return new Vector2(world.x - origin.x, world.y - origin.y);
        }
    }
}
