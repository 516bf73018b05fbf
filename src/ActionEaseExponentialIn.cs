using System;

namespace Alpha
{
    /// <summary>
    /// Exponential ease-in: starts very slowly and speeds up (2^(10(t-1))).
    /// </summary>
    public class ActionEaseExponentialIn : ActionEase
    {
        /// <summary>
        /// Eases the action.
        /// </summary>
        /// <param name="action">The action to ease</param>
        public ActionEaseExponentialIn(Action action)
            : base(action)
        {
        }

        /// <inheritdoc/>
        protected override float Ease(float t)
        {
            return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
        }
    }
}
