using System;

namespace Alpha
{
    /// <summary>
    /// Exponential ease-in-out: slow at both ends, fast in the middle.
    /// </summary>
    public class ActionEaseExponentialInOut : ActionEase
    {
        /// <summary>
        /// Eases the action.
        /// </summary>
        /// <param name="action">The action to ease</param>
        public ActionEaseExponentialInOut(Action action)
            : base(action)
        {
        }

        /// <inheritdoc/>
        protected override float Ease(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            if (t < 0.5f)
            {
                return 0.5f * (float)Math.Pow(2.0, 10.0 * (2.0 * t - 1.0));
            }
            return 1f - 0.5f * (float)Math.Pow(2.0, -10.0 * (2.0 * t - 1.0));
        }
    }
}
