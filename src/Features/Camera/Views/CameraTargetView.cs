/*
 * Empty marker component that carries no data or behaviour.
 */
using UnityEngine;

namespace Features.Camera.Views
{
    public class CameraTargetView : MonoBehaviour { }
}
