using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Destroys a GameObject (not necessarily the target's) and ends at once.
    /// </summary>
    public class ActionDestroy : ActionInstant
    {
        /// <summary>
        /// The object to destroy.
        /// </summary>
        private readonly GameObject _gameObject;

        /// <summary>
        /// Makes the destroy action.
        /// </summary>
        /// <param name="gameObject">The object to destroy when the action is reached</param>
        public ActionDestroy(GameObject gameObject)
        {
            _gameObject = gameObject;
        }

        /// <inheritdoc/>
        protected override void Execute()
        {
            if (_gameObject != null)
            {
                Object.Destroy(_gameObject);
            }
        }
    }
}
