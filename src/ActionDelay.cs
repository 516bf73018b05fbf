namespace Alpha
{
    /// <summary>
    /// Waits for the given time and changes nothing.
    /// </summary>
    public class ActionDelay : ActionInterval
    {
        /// <summary>
        /// Makes a wait.
        /// </summary>
        /// <param name="time">Seconds to wait</param>
        public ActionDelay(float time)
            : base(time)
        {
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
        }
    }
}
