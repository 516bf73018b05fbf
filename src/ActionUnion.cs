using System;

namespace Alpha
{
    /// <summary>
    /// Runs its actions side by side, all started together. Done when all of them are done.
    /// </summary>
    public class ActionUnion : Action
    {
        /// <summary>
        /// The actions.
        /// </summary>
        private readonly Action[] _actions;

        /// <summary>
        /// Time left over when the last action ended.
        /// </summary>
        private float _overflow;

        /// <summary>
        /// Makes a union of the given actions.
        /// </summary>
        /// <param name="actions">The actions to run together</param>
        public ActionUnion(params Action[] actions)
        {
            _actions = actions ?? new Action[0];
            float duration = 0f;
            foreach (var action in _actions)
            {
                if (action == null)
                {
                    throw new ArgumentNullException("actions");
                }
                duration = Math.Max(duration, action.Duration);
            }
            Duration = duration;
        }

        /// <inheritdoc/>
        public override float Overflow
        {
            get { return IsDone ? _overflow : 0f; }
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _overflow = 0f;
            foreach (var action in _actions)
            {
                action.Start(target);
            }
        }

        /// <inheritdoc/>
        public override void Update(float dt)
        {
            if (IsDone)
            {
                return;
            }
            Elapsed += dt;
            bool allDone = true;
            float overflow = dt;
            foreach (var action in _actions)
            {
                if (!action.IsDone)
                {
                    action.Update(dt);
                    if (IsStopped)
                    {
                        return;
                    }
                }
                if (action.IsDone)
                {
                    // The union ends with its longest action, which leaves the least time over.
                    overflow = Math.Min(overflow, action.Overflow);
                }
                else
                {
                    allDone = false;
                }
            }
            if (allDone)
            {
                _overflow = overflow;
                IsDone = true;
            }
        }

        /// <inheritdoc/>
        public override void Stop()
        {
            base.Stop();
            foreach (var action in _actions)
            {
                if (!action.IsDone)
                {
                    action.Stop();
                }
            }
        }
    }
}
