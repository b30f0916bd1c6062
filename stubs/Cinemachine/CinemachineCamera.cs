// Stand-in for the Cinemachine package: CinemachineCamera, written from its callers in src/.
using UnityEngine;

namespace Unity.Cinemachine
{
    /// <summary>A virtual camera that sits exactly on its Follow target.</summary>
    public class CinemachineCamera : MonoBehaviour
    {
        public Transform Follow { get; set; }

        private void LateUpdate()
        {
            // This stub copies the target's pose, unlike Cinemachine, which moves the camera
            // through its position and rotation components.
            if (Follow == null) return;
            transform.position = Follow.position;
            transform.rotation = Follow.rotation;
        }
    }
}
