// Stand-in for TouchScript's Gesture (TouchScript.Gestures) and GestureStateChangeEventArgs: the
// base of the gestures; TouchDevice drives their states.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed
        }

        /// <summary>
        /// Raised on every state change (Changed on every move), with State already updated.
        /// </summary>
        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        public GestureState State { get; private set; }

        /// <summary>
        /// Touch position in screen pixels.
        /// </summary>
        public Vector2 ScreenPosition { get; internal set; }

        public GameObject SendMessageTarget
        {
            get { return gameObject; }
        }

        internal void SetState(GestureState value)
        {
            State = value;
            if (value == GestureState.Ended)
                OnRecognized();
            if (StateChanged != null)
                StateChanged(this, new GestureStateChangeEventArgs(value));
        }

        /// <summary>
        /// Called on Ended before StateChanged, as in TouchScript.
        /// </summary>
        internal virtual void OnRecognized()
        {
        }
    }

    public class GestureStateChangeEventArgs : EventArgs
    {
        public GestureStateChangeEventArgs(Gesture.GestureState state)
        {
            State = state;
        }

        public Gesture.GestureState State { get; private set; }
    }
}
