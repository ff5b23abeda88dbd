/*
 * Per-vehicle camera settings set in the inspector: target transforms, view distance and height,
 * damping, and minimum distance and height.
 */
using UnityEngine;

namespace EVP
{
    public class VehicleViewConfig: MonoBehaviour {

        public Transform lookAtPoint;
        public Transform driverView;

        public float viewDistance = 10;
        public float viewHeight = 3.5f;

        public float viewDamping = 3;

        public float viewMinDistance = 3.8f;
        public float viewMinHeight;
    }
}
