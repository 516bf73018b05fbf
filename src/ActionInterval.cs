using System;

namespace Alpha
{
    /// <summary>
    /// An action that takes a fixed time and sets its target from its progress (0 at the start, 1 at
    /// the end). Easing actions drive it through <see cref="Step"/>.
    /// </summary>
    public abstract class ActionInterval : Action
    {
        /// <summary>
        /// Makes a timed action.
        /// </summary>
        /// <param name="duration">Length in seconds (negative counts as 0)</param>
        protected ActionInterval(float duration)
        {
            Duration = Math.Max(0f, duration);
        }

        /// <inheritdoc/>
        public override void Update(float dt)
        {
            if (IsDone)
            {
                return;
            }
            Elapsed += dt;
            // The last step is given exactly 1, so the action lands on its end value.
            bool end = Elapsed >= Duration - TimeEpsilon;
            Step(end ? 1f : Elapsed / Duration);
            if (end)
            {
                IsDone = true;
            }
        }

        /// <summary>
        /// Sets the target to the state at the given progress. Eases may pass values outside 0..1.
        /// </summary>
        /// <param name="progress">0 = start value, 1 = end value</param>
        public abstract void Step(float progress);
    }
}
