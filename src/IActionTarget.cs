using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Something actions can run on. Implemented by UnityObject and ActionTransformTarget.
    /// </summary>
    public interface IActionTarget
    {
        /// <summary>
        /// Scale (local).
        /// </summary>
        Vector3 Scale { get; set; }

        /// <summary>
        /// Size of the object.
        /// </summary>
        Vector2 Size { get; set; }

        /// <summary>
        /// Position, local or world as <see cref="ActionsLocalMode"/> says.
        /// </summary>
        Vector3 Position { get; set; }

        /// <summary>
        /// Rotation as euler angles in degrees, local or world as <see cref="ActionsLocalMode"/> says.
        /// </summary>
        Vector3 Rotation { get; set; }

        /// <summary>
        /// Colour, alpha included.
        /// </summary>
        Color Color { get; set; }

        /// <summary>
        /// Whether the object is shown.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// True when Position and Rotation are local (relative to the parent).
        /// </summary>
        bool ActionsLocalMode { get; set; }

        /// <summary>
        /// Starts an action on this target.
        /// </summary>
        void RunAction(Action action);

        /// <summary>
        /// Stops one action running on this target.
        /// </summary>
        void StopAction(Action action);

        /// <summary>
        /// Stops the actions with the given tag running on this target.
        /// </summary>
        void StopAction(int tag);

        /// <summary>
        /// Stops every action running on this target.
        /// </summary>
        void StopAllActions();
    }
}
