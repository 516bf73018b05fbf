// Stand-in for TouchScript's PressGesture: Ended as the touch goes down.
namespace TouchScript.Gestures
{
    public class PressGesture : Gesture
    {
    }
}
