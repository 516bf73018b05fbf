namespace Alpha
{
    /// <summary>
    /// Back ease-in: first pulls back a little below the start value, then goes to the end.
    /// </summary>
    public class ActionEaseBackIn : ActionEase
    {
        /// <summary>
        /// Eases the action.
        /// </summary>
        /// <param name="action">The action to ease</param>
        public ActionEaseBackIn(Action action)
            : base(action)
        {
        }

        /// <inheritdoc/>
        protected override float Ease(float t)
        {
            const float s = 1.70158f;
            return t * t * ((s + 1f) * t - s);
        }
    }
}
