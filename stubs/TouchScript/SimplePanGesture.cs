// Stand-in for TouchScript's SimplePanGesture (TouchScript.Gestures.Simple) with the project's
// ThresholdAxis: Began on the first move, Changed on each later one, Ended on lift.
using UnityEngine;

namespace TouchScript.Gestures.Simple
{
    public class SimplePanGesture : Gesture
    {
        public enum Axis
        {
            OnlyX,
            OnlyY
        }

        /// <summary>
        /// When set, the pan begins only once the movement is mostly along this axis; null = any.
        /// </summary>
        public Axis? ThresholdAxis { get; set; }

        /// <summary>
        /// The last move, in the local space of this object's parent.
        /// </summary>
        public Vector3 LocalDeltaPosition { get; internal set; }
    }
}
