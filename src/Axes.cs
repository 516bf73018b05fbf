using System;

namespace Alpha
{
    /// <summary>
    /// The axes an action changes (ActionScaleTo).
    /// </summary>
    [Flags]
    public enum Axes
    {
        /// <summary>No axis.</summary>
        None = 0,
        /// <summary>The x axis.</summary>
        X = 1,
        /// <summary>The y axis.</summary>
        Y = 2,
        /// <summary>The z axis.</summary>
        Z = 4,
        /// <summary>The x and y axes.</summary>
        XY = X | Y,
        /// <summary>All three axes.</summary>
        All = X | Y | Z
    }
}
