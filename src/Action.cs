using System;
using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Base of every action: a change applied to an <see cref="IActionTarget"/> over time. An action is
    /// started on one target, then advanced by each frame's time until it is done. One instance runs on
    /// one target at a time; starting it again restarts it from the beginning.
    /// </summary>
    public abstract class Action
    {
        /// <summary>
        /// The tag of an action nobody tagged.
        /// </summary>
        public const int NoTag = -1;

        /// <summary>
        /// Slack for sums of frame times: a timed action whose elapsed time is this close to its duration
        /// counts as finished, so fifteen frames of 1/30 s end a 0.5 s action.
        /// </summary>
        protected const float TimeEpsilon = 1e-4f;

        /// <summary>
        /// Optional tag, for stopping the action by number (<see cref="NoTag"/> by default).
        /// </summary>
        public int Tag { get; set; } = NoTag;

        /// <summary>
        /// The target the action was last started on.
        /// </summary>
        public IActionTarget Target { get; private set; }

        /// <summary>
        /// Length of the action in seconds (0 for instant actions, infinity for endless ones).
        /// </summary>
        public float Duration { get; protected set; }

        /// <summary>
        /// Time the action has been advanced by since it started.
        /// </summary>
        public float Elapsed { get; protected set; }

        /// <summary>
        /// True once the action has reached its end.
        /// </summary>
        public bool IsDone { get; protected set; }

        /// <summary>
        /// True once the action was stopped before its end.
        /// </summary>
        public bool IsStopped { get; private set; }

        /// <summary>
        /// Part of the last frame's time left over after the action finished (0 while it runs). A sequence
        /// hands it on to its next action.
        /// </summary>
        public virtual float Overflow
        {
            get { return IsDone ? Math.Max(0f, Elapsed - Duration) : 0f; }
        }

        /// <summary>
        /// Starts (or restarts) the action on the target; start values are read from the target now.
        /// </summary>
        /// <param name="target">The object to act on</param>
        public virtual void Start(IActionTarget target)
        {
            Target = target;
            Elapsed = 0f;
            IsDone = false;
            IsStopped = false;
        }

        /// <summary>
        /// Advances the action by the frame's time.
        /// </summary>
        /// <param name="dt">Seconds since the last frame</param>
        public abstract void Update(float dt);

        /// <summary>
        /// Stops the action where it is. The action manager calls it when the action is removed.
        /// </summary>
        public virtual void Stop()
        {
            IsStopped = true;
        }

        /// <summary>
        /// Interpolates between two values; at t = 1 the result is exactly the end value.
        /// </summary>
        protected static float Lerp(float from, float to, float t)
        {
            return t == 1f ? to : from + (to - from) * t;
        }

        /// <summary>
        /// Interpolates a vector component by component (unclamped, exact at t = 1).
        /// </summary>
        protected static Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));
        }

        /// <summary>
        /// Interpolates a colour channel by channel, alpha included (unclamped, exact at t = 1).
        /// </summary>
        protected static Color Lerp(Color from, Color to, float t)
        {
            return new Color(Lerp(from.r, to.r, t), Lerp(from.g, to.g, t), Lerp(from.b, to.b, t), Lerp(from.a, to.a, t));
        }
    }
}
