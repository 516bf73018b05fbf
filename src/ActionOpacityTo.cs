namespace Alpha
{
    /// <summary>
    /// Changes only the alpha of the target's Color; red, green and blue are read anew each frame and
    /// kept, so a colour change may run alongside.
    /// </summary>
    public class ActionOpacityTo : ActionInterval
    {
        /// <summary>
        /// The end alpha.
        /// </summary>
        private readonly float _to;

        /// <summary>
        /// The alpha at the start.
        /// </summary>
        private float _from;

        /// <summary>
        /// Makes the fade.
        /// </summary>
        /// <param name="alpha">The end alpha (0 = transparent, 1 = opaque)</param>
        /// <param name="time">Seconds the fade takes</param>
        public ActionOpacityTo(float alpha, float time)
            : base(time)
        {
            _to = alpha;
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _from = target.Color.a;
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
            var color = Target.Color;
            color.a = Lerp(_from, _to, progress);
            Target.Color = color;
        }
    }
}
