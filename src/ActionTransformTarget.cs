using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Lets actions run on a bare Transform (such as a scene root). Position and Rotation are local or
    /// world as the constructor's flag (ActionsLocalMode) says; Scale is the local scale; Visible is the
    /// GameObject's own active flag; Color and Size are only kept here, a Transform draws nothing. The
    /// action manager holds the wrapper while its actions run, so callers need not keep it.
    /// </summary>
    public class ActionTransformTarget : IActionTarget
    {
        /// <summary>
        /// The wrapped transform.
        /// </summary>
        private readonly Transform _transform;

        /// <summary>
        /// Stored colour.
        /// </summary>
        private Color _color = Color.white;

        /// <summary>
        /// Wraps a transform.
        /// </summary>
        /// <param name="transform">The transform to act on</param>
        /// <param name="local">True: Position and Rotation are localPosition/localRotation; false: world</param>
        public ActionTransformTarget(Transform transform, bool local)
        {
            _transform = transform;
            ActionsLocalMode = local;
        }

        /// <summary>
        /// The wrapped transform.
        /// </summary>
        public Transform Transform
        {
            get { return _transform; }
        }

        /// <summary>
        /// True once the wrapped transform (its GameObject) has been destroyed.
        /// </summary>
        public bool IsDestroyed
        {
            get { return _transform == null || _transform.gameObject == null; }
        }

        /// <inheritdoc/>
        public Vector3 Scale
        {
            get { return _transform.localScale; }
            set { _transform.localScale = value; }
        }

        /// <inheritdoc/>
        public Vector2 Size { get; set; }

        /// <inheritdoc/>
        public Vector3 Position
        {
            get { return ActionsLocalMode ? _transform.localPosition : _transform.position; }
            set
            {
                if (ActionsLocalMode)
                {
                    _transform.localPosition = value;
                }
                else
                {
                    _transform.position = value;
                }
            }
        }

        /// <inheritdoc/>
        public Vector3 Rotation
        {
            get { return ActionsLocalMode ? _transform.localRotation.eulerAngles : _transform.rotation.eulerAngles; }
            set
            {
                if (ActionsLocalMode)
                {
                    _transform.localRotation = Quaternion.Euler(value);
                }
                else
                {
                    _transform.rotation = Quaternion.Euler(value);
                }
            }
        }

        /// <inheritdoc/>
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <inheritdoc/>
        public bool Visible
        {
            get { return _transform.gameObject.activeSelf; }
            set { _transform.gameObject.SetActive(value); }
        }

        /// <inheritdoc/>
        public bool ActionsLocalMode { get; set; }

        /// <inheritdoc/>
        public void RunAction(Action action)
        {
            if (!SceneController.IsShuttingDown)
            {
                SceneController.Instance.ActionManager.AddAction(this, action);
            }
        }

        /// <inheritdoc/>
        public void StopAction(Action action)
        {
            if (!SceneController.IsShuttingDown)
            {
                SceneController.Instance.ActionManager.RemoveAction(this, action);
            }
        }

        /// <inheritdoc/>
        public void StopAction(int tag)
        {
            if (!SceneController.IsShuttingDown)
            {
                SceneController.Instance.ActionManager.RemoveAction(this, tag);
            }
        }

        /// <inheritdoc/>
        public void StopAllActions()
        {
            if (!SceneController.IsShuttingDown)
            {
                SceneController.Instance.ActionManager.RemoveTarget(this);
            }
        }
    }
}
