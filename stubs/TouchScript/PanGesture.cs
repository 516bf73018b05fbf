// Stand-in for TouchScript's PanGesture: behaves as SimplePanGesture.
using TouchScript.Gestures.Simple;

namespace TouchScript.Gestures
{
    public class PanGesture : SimplePanGesture
    {
    }
}
