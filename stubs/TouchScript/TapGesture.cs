// Stand-in for TouchScript's TapGesture: Ended and Tapped when a touch lifts without moving;
// Failed when the touch moves.
using System;

namespace TouchScript.Gestures
{
    public class TapGesture : Gesture
    {
        /// <summary>
        /// Raised on each tap (before StateChanged), sender = this gesture.
        /// </summary>
        public event EventHandler<EventArgs> Tapped;

        internal override void OnRecognized()
        {
            if (Tapped != null)
                Tapped(this, EventArgs.Empty);
        }
    }
}
