// Stand-in for the 2D Toolkit (tk2d) camera and camera anchor.
using UnityEngine;

public class tk2dCamera : MonoBehaviour { }

public class tk2dCameraAnchor : MonoBehaviour
{
    public Camera AnchorCamera { get; set; }
}
