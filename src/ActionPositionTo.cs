using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Moves the target's Position (local or world, as the target's ActionsLocalMode says) to a point.
    /// </summary>
    public class ActionPositionTo : ActionInterval
    {
        /// <summary>
        /// The end position.
        /// </summary>
        private readonly Vector3 _to;

        /// <summary>
        /// The position at the start.
        /// </summary>
        private Vector3 _from;

        /// <summary>
        /// Makes the move.
        /// </summary>
        /// <param name="position">The end position</param>
        /// <param name="time">Seconds the move takes</param>
        public ActionPositionTo(Vector3 position, float time)
            : base(time)
        {
            _to = position;
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Position;
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
            Target.Position = Lerp(_from, _to, progress);
        }
    }
}
