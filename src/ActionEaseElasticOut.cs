using System;

namespace Alpha
{
    /// <summary>
    /// Elastic ease-out: shoots past the end value and swings around it with shrinking amplitude,
    /// one swing per period (a fraction of the action's time).
    /// </summary>
    public class ActionEaseElasticOut : ActionEase
    {
        /// <summary>
        /// Length of one swing, as a fraction of the action's time.
        /// </summary>
        private readonly float _period;

        /// <summary>
        /// Eases the action.
        /// </summary>
        /// <param name="action">The action to ease</param>
        /// <param name="period">Length of one swing as a fraction of the time (0.3 is usual)</param>
        public ActionEaseElasticOut(Action action, float period)
            : base(action)
        {
            _period = period > 0f ? period : 0.3f;
        }

        /// <inheritdoc/>
        protected override float Ease(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            double s = _period / 4.0;
            return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t - s) * (2.0 * Math.PI) / _period) + 1.0);
        }
    }
}
