using System;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// Runs actions: a list of actions per target, all advanced every frame (targets in the order they
    /// got their first action, actions in the order they were added). Actions may be added and removed
    /// at any time, also from a callback of a running action (stopping or destroying its own target
    /// included); an action added during an update starts at once and is first advanced next frame. The
    /// actions of a destroyed target end.
    /// </summary>
    public class ActionManager
    {
        /// <summary>
        /// A target and its running actions.
        /// </summary>
        private sealed class Entry
        {
            /// <summary>
            /// The target.
            /// </summary>
            public IActionTarget Target;

            /// <summary>
            /// Its running actions.
            /// </summary>
            public readonly List<Action> Actions = new List<Action>();

            /// <summary>
            /// Set when the entry left the manager (its actions are not advanced any more).
            /// </summary>
            public bool Removed;
        }

        /// <summary>
        /// The entries in the order they were made.
        /// </summary>
        private readonly List<Entry> _entries = new List<Entry>();

        /// <summary>
        /// The entries by target (by reference: Unity objects compare as equal to null once destroyed).
        /// </summary>
        private readonly Dictionary<IActionTarget, Entry> _byTarget =
            new Dictionary<IActionTarget, Entry>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Starts an action on a target. An action already running on that target starts again. Nothing
        /// happens for a destroyed target.
        /// </summary>
        /// <param name="target">The target</param>
        /// <param name="action">The action</param>
        public void AddAction(IActionTarget target, Action action)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            if (IsDestroyed(target))
            {
                return;
            }
            Entry entry;
            if (!_byTarget.TryGetValue(target, out entry))
            {
                entry = new Entry { Target = target };
                _byTarget.Add(target, entry);
                _entries.Add(entry);
            }
            entry.Actions.Remove(action);
            entry.Actions.Add(action);
            action.Start(target);
        }

        /// <summary>
        /// Stops one action of a target.
        /// </summary>
        /// <param name="target">The target</param>
        /// <param name="action">The action</param>
        public void RemoveAction(IActionTarget target, Action action)
        {
            Entry entry;
            if (target == null || action == null || !_byTarget.TryGetValue(target, out entry))
            {
                return;
            }
            if (entry.Actions.Remove(action))
            {
                action.Stop();
                DropIfEmpty(entry);
            }
        }

        /// <summary>
        /// Stops every action of a target that has the given tag.
        /// </summary>
        /// <param name="target">The target</param>
        /// <param name="tag">The tag</param>
        public void RemoveAction(IActionTarget target, int tag)
        {
            Entry entry;
            if (target == null || !_byTarget.TryGetValue(target, out entry))
            {
                return;
            }
            foreach (var action in entry.Actions.ToArray())
            {
                if (action.Tag == tag && entry.Actions.Remove(action))
                {
                    action.Stop();
                }
            }
            DropIfEmpty(entry);
        }

        /// <summary>
        /// Stops every action of a target.
        /// </summary>
        /// <param name="target">The target</param>
        public void RemoveTarget(IActionTarget target)
        {
            Entry entry;
            if (target != null && _byTarget.TryGetValue(target, out entry))
            {
                Drop(entry);
            }
        }

        /// <summary>
        /// Advances every running action by the frame's time and drops the finished ones.
        /// </summary>
        /// <param name="dt">Seconds since the last frame</param>
        public void Update(float dt)
        {
            // Copies, because callbacks change the lists while they are walked.
            foreach (var entry in _entries.ToArray())
            {
                foreach (var action in entry.Actions.ToArray())
                {
                    if (entry.Removed)
                    {
                        break;
                    }
                    if (IsDestroyed(entry.Target))
                    {
                        Drop(entry);
                        break;
                    }
                    // Skips an action that an earlier callback stopped.
                    if (!entry.Actions.Contains(action))
                    {
                        continue;
                    }
                    action.Update(dt);
                    if (action.IsDone && !entry.Removed && entry.Actions.Remove(action))
                    {
                        DropIfEmpty(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Takes an entry out of the manager and stops its actions.
        /// </summary>
        /// <param name="entry">The entry</param>
        private void Drop(Entry entry)
        {
            if (entry.Removed)
            {
                return;
            }
            entry.Removed = true;
            _byTarget.Remove(entry.Target);
            _entries.Remove(entry);
            var actions = entry.Actions.ToArray();
            entry.Actions.Clear();
            foreach (var action in actions)
            {
                action.Stop();
            }
        }

        /// <summary>
        /// Takes an entry out of the manager when it has no actions left.
        /// </summary>
        /// <param name="entry">The entry</param>
        private void DropIfEmpty(Entry entry)
        {
            if (entry.Actions.Count == 0)
            {
                Drop(entry);
            }
        }

        /// <summary>
        /// True when the target is a Unity object that was destroyed, or a transform wrapper whose
        /// transform was.
        /// </summary>
        /// <param name="target">The target</param>
        private static bool IsDestroyed(IActionTarget target)
        {
            var transformTarget = target as ActionTransformTarget;
            if (transformTarget != null)
            {
                return transformTarget.IsDestroyed;
            }
            var unityObject = target as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }
}
