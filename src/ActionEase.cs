using System;

namespace Alpha
{
    /// <summary>
    /// Base of the easing actions: runs an inner action over the same time, with its progress bent by an
    /// easing curve (the Penner curves). The curve maps 0 to 0 and 1 to exactly 1; in between it may
    /// overshoot (back, elastic).
    /// </summary>
    public abstract class ActionEase : ActionInterval
    {
        /// <summary>
        /// The eased action.
        /// </summary>
        private readonly Action _inner;

        /// <summary>
        /// Eased time already handed to an inner action that is not a timed tween.
        /// </summary>
        private float _innerTime;

        /// <summary>
        /// Wraps the inner action.
        /// </summary>
        /// <param name="inner">The action to ease</param>
        protected ActionEase(Action inner)
            : base(inner == null ? 0f : inner.Duration)
        {
            if (inner == null)
            {
                throw new ArgumentNullException("inner");
            }
            _inner = inner;
        }

        /// <summary>
        /// The eased action.
        /// </summary>
        public Action Inner
        {
            get { return _inner; }
        }

        /// <inheritdoc/>
        public override void Start(IActionTarget target)
        {
            base.Start(target);
            _innerTime = 0f;
            _inner.Start(target);
        }

        /// <inheritdoc/>
        public override void Step(float progress)
        {
            float eased = progress >= 1f ? 1f : Ease(progress);
            var interval = _inner as ActionInterval;
            if (interval != null)
            {
                interval.Step(eased);
                return;
            }
            // Other actions (sequences, unions) only run forward: they get the eased time gained since
            // the last step.
            float time = eased * Duration;
            if (time > _innerTime)
            {
                _inner.Update(time - _innerTime);
                _innerTime = time;
            }
        }

        /// <inheritdoc/>
        public override void Stop()
        {
            base.Stop();
            _inner.Stop();
        }

        /// <summary>
        /// The easing curve.
        /// </summary>
        /// <param name="t">Linear progress, 0..1</param>
        /// <returns>Eased progress</returns>
        protected abstract float Ease(float t);
    }
}
