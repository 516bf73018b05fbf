using System;

namespace Alpha
{
    /// <summary>
    /// Runs its action over and over: each time it ends it is restarted, with the time left over. Never
    /// done; the caller stops it or destroys the target.
    /// </summary>
    public class ActionRepeatForever : Action
    {
        /// <summary>
        /// The repeated action.
        /// </summary>
        private readonly Action _action;

        /// <summary>
        /// Makes an endless repetition of the action.
        /// </summary>
        /// <param name="action">The action to repeat</param>
        public ActionRepeatForever(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            _action = action;
            Duration = float.PositiveInfinity;
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _action.Start(target);
        }

        /// <inheritdoc/>
        public override void Update(float dt)
        {
            Elapsed += dt;
            _action.Update(dt);
            while (!IsStopped && _action.IsDone)
            {
                float rest = _action.Overflow;
                _action.Start(Target);
                // An action that takes (almost) no time runs once a frame, not endlessly within one.
                if (rest <= 0f || _action.Duration <= TimeEpsilon)
                {
                    return;
                }
                _action.Update(rest);
            }
        }

        /// <inheritdoc/>
        public override void Stop()
        {
            base.Stop();
            _action.Stop();
        }
    }
}
