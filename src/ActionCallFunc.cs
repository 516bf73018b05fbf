namespace Alpha
{
    /// <summary>
    /// Calls a function once, with the running target, and ends at once.
    /// </summary>
    public class ActionCallFunc : ActionInstant
    {
        /// <summary>
        /// The function to call.
        /// </summary>
        private readonly System.Action<IActionTarget> _func;

        /// <summary>
        /// Makes the call. (Only this one constructor: a second overload would make the parameterless
        /// anonymous methods callers pass ambiguous.)
        /// </summary>
        /// <param name="func">Called with the target the action runs on</param>
        public ActionCallFunc(System.Action<IActionTarget> func)
        {
            _func = func;
        }

        /// <inheritdoc/>
        protected override void Execute()
        {
            if (_func != null)
            {
                _func(Target);
            }
        }
    }
}
