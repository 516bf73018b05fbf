namespace Alpha
{
    /// <summary>
    /// Back ease-out: overshoots the end value a little, then settles on it.
    /// </summary>
    public class ActionEaseBackOut : ActionEase
    {
        /// <summary>
        /// Eases the action.
        /// </summary>
        /// <param name="action">The action to ease</param>
        public ActionEaseBackOut(Action action)
            : base(action)
        {
        }

        /// <inheritdoc/>
        protected override float Ease(float t)
        {
            const float s = 1.70158f;
            t -= 1f;
            return t * t * ((s + 1f) * t + s) + 1f;
        }
    }
}
