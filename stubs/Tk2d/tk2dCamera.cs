// Stand-in for 2D Toolkit's tk2dCamera: the pixel-perfect camera's design resolution and the world
// rectangle it shows.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public int nativeResolutionWidth = 640;
    public int nativeResolutionHeight = 1136;

    /// <summary>
    /// Visible world rectangle; the project's start sets it.
    /// </summary>
    public Rect ScreenExtents { get; set; } = new Rect(0, 0, 640, 1136);
}
