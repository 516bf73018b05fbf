using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Changes the target's Color to a given colour, alpha included.
    /// </summary>
    public class ActionColorTo : ActionInterval
    {
        /// <summary>
        /// The end colour.
        /// </summary>
        private readonly Color _to;

        /// <summary>
        /// The colour at the start.
        /// </summary>
        private Color _from;

        /// <summary>
        /// Makes the colour change.
        /// </summary>
        /// <param name="color">The end colour</param>
        /// <param name="time">Seconds the change takes</param>
        public ActionColorTo(Color color, float time)
            : base(time)
        {
            _to = color;
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Color;
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
            Target.Color = Lerp(_from, _to, progress);
        }
    }
}
