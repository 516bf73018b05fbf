using System;

namespace Alpha
{
    /// <summary>
    /// Exponential ease-out: starts fast and slows down towards the end (1 - 2^(-10t)).
    /// </summary>
    public class ActionEaseExponentialOut : ActionEase
    {
        /// <summary>
        /// Eases the action.
        /// </summary>
        /// <param name="action">The action to ease</param>
        public ActionEaseExponentialOut(Action action)
            : base(action)
        {
        }

        /// <inheritdoc/>
        protected override float Ease(float t)
        {
            return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
        }
    }
}
