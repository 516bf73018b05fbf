// Stand-in for TouchScript's ReleaseGesture: Ended as the touch lifts.
namespace TouchScript.Gestures
{
    public class ReleaseGesture : Gesture
    {
    }
}
