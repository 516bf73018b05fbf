namespace Alpha
{
    /// <summary>
    /// An action that takes no time: it does its work once, on its first update.
    /// </summary>
    public abstract class ActionInstant : Action
    {
        /// <inheritdoc/>
        public override void Update(float dt)
        {
            if (IsDone)
            {
                return;
            }
            Elapsed += dt;
            // Done before the work, so a callback that restarts or removes this action sees it finished.
            IsDone = true;
            Execute();
        }

        /// <summary>
        /// The work of the action.
        /// </summary>
        protected abstract void Execute();
    }
}
