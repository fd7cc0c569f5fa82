/*
 * Lets UI raycasts pass through this object's graphic: the canvas filter rejects every screen
 * point and logs each one it is asked about.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalroDor.VSRATE
{
    public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter {

        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            print("screenPoint = " + screenPoint);
            return false;
        }
    }
}
