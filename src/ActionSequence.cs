using System;

namespace Alpha
{
    /// <summary>
    /// Runs its actions one after another; each starts when the one before has ended, in the same frame,
    /// with the time left over. Done when the last one is done.
    /// </summary>
    public class ActionSequence : Action
    {
        /// <summary>
        /// The actions, in order.
        /// </summary>
        private readonly Action[] _actions;

        /// <summary>
        /// Index of the running action.
        /// </summary>
        private int _index;

        /// <summary>
        /// Time left over when the last action ended.
        /// </summary>
        private float _overflow;

        /// <summary>
        /// Makes a sequence of the given actions.
        /// </summary>
        /// <param name="actions">The actions, in order</param>
        public ActionSequence(params Action[] actions)
        {
            _actions = actions ?? new Action[0];
            float duration = 0f;
            foreach (var action in _actions)
            {
                if (action == null)
                {
                    throw new ArgumentNullException("actions");
                }
                duration += action.Duration;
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
            _index = 0;
            _overflow = 0f;
            if (_actions.Length > 0)
            {
                _actions[0].Start(target);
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
            float time = dt;
            while (_index < _actions.Length)
            {
                var action = _actions[_index];
                action.Update(time);
                // A callback may have stopped this sequence (StopAllActions on its own target).
                if (IsStopped || !action.IsDone)
                {
                    return;
                }
                time = action.Overflow;
                _index++;
                if (_index < _actions.Length)
                {
                    _actions[_index].Start(Target);
                }
            }
            _overflow = time;
            IsDone = true;
        }

        /// <inheritdoc/>
        public override void Stop()
        {
            base.Stop();
            if (_index < _actions.Length)
            {
                _actions[_index].Stop();
            }
        }
    }
}
