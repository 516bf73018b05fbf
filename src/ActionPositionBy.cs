using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Moves the target's Position by an offset from where it is at the start.
    /// </summary>
    public class ActionPositionBy : ActionInterval
    {
        /// <summary>
        /// The offset.
        /// </summary>
        private readonly Vector3 _delta;

        /// <summary>
        /// The position at the start.
        /// </summary>
        private Vector3 _from;

        /// <summary>
        /// The position at the end (start + offset).
        /// </summary>
        private Vector3 _to;

        /// <summary>
        /// Makes the move.
        /// </summary>
        /// <param name="delta">The offset</param>
        /// <param name="time">Seconds the move takes</param>
        public ActionPositionBy(Vector3 delta, float time)
            : base(time)
        {
            _delta = delta;
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Position;
            _to = _from + _delta;
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
            Target.Position = Lerp(_from, _to, progress);
        }
    }
}
