using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Turns the target by euler angles (degrees) from its rotation at the start.
    /// </summary>
    public class ActionRotateBy : ActionInterval
    {
        /// <summary>
        /// The turn, in euler degrees.
        /// </summary>
        private readonly Vector3 _delta;

        /// <summary>
        /// The rotation at the start.
        /// </summary>
        private Vector3 _from;

        /// <summary>
        /// The rotation at the end (start + turn).
        /// </summary>
        private Vector3 _to;

        /// <summary>
        /// Makes the turn.
        /// </summary>
        /// <param name="delta">Euler angles to turn by, in degrees</param>
        /// <param name="time">Seconds the turn takes</param>
        public ActionRotateBy(Vector3 delta, float time)
            : base(time)
        {
            _delta = delta;
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Rotation;
            _to = _from + _delta;
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
            Target.Rotation = Lerp(_from, _to, progress);
        }
    }
}
