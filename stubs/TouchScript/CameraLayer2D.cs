// Stand-in for TouchScript's CameraLayer2D (TouchScript.Layers): a touch layer hit-tested through the
// Camera on its object; TouchDevice reads it.
using UnityEngine;

namespace TouchScript.Layers
{
    public class CameraLayer2D : MonoBehaviour
    {
    }
}
