using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Scales the target to a given scale on the chosen axes; the other axes keep their value.
    /// </summary>
    public class ActionScaleTo : ActionInterval
    {
        /// <summary>
        /// The end scale (only the chosen axes are used).
        /// </summary>
        private readonly Vector3 _scale;

        /// <summary>
        /// The axes that change.
        /// </summary>
        private readonly Axes _axes;

        /// <summary>
        /// The scale at the start.
        /// </summary>
        private Vector3 _from;

        /// <summary>
        /// The scale at the end.
        /// </summary>
        private Vector3 _to;

        /// <summary>
        /// Scales the chosen axes to one value.
        /// </summary>
        /// <param name="scale">The end scale</param>
        /// <param name="time">Seconds the scaling takes</param>
        /// <param name="axes">The axes that change</param>
        public ActionScaleTo(float scale, float time, Axes axes)
            : base(time)
        {
            _scale = new Vector3(scale, scale, scale);
            _axes = axes;
        }

        /// <summary>
        /// Scales x and y to their own values; z keeps its value.
        /// </summary>
        /// <param name="x">The end x scale</param>
        /// <param name="y">The end y scale</param>
        /// <param name="time">Seconds the scaling takes</param>
        public ActionScaleTo(float x, float y, float time)
            : base(time)
        {
            _scale = new Vector3(x, y, 1f);
            _axes = Axes.XY;
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Scale;
            _to = new Vector3((_axes & Axes.X) != 0 ? _scale.x : _from.x,
                              (_axes & Axes.Y) != 0 ? _scale.y : _from.y,
                              (_axes & Axes.Z) != 0 ? _scale.z : _from.z);
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
            Target.Scale = Lerp(_from, _to, progress);
        }
    }
}
