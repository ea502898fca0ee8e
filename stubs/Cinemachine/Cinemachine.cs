// Stand-in for the Cinemachine package: a virtual camera that puts the main camera at its Follow target's
// pose (turned to LookAt) and gives it its lens's far clip plane.
using UnityEngine;

namespace Unity.Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView, NearClipPlane, FarClipPlane;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f, NearClipPlane = 0.3f, FarClipPlane = 1000f };
        public Transform Follow, LookAt;

        void LateUpdate()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            if (Follow != null) cam.transform.SetPositionAndRotation(Follow.position, Follow.rotation);
            if (LookAt != null) cam.transform.LookAt(LookAt);
            cam.farClipPlane = m_Lens.FarClipPlane;
        }
    }
}
