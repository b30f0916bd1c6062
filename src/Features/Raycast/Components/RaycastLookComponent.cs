/*
 * Raycast look state: accumulated yaw and pitch, the starting rotation, and a flag that stays
 * false until that rotation has been captured.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Raycast.Components
{
    public struct RaycastLookComponent : IComponent
    {
        public float CurrentYaw;
        public float CurrentPitch;
        public Quaternion InitialRotation;
        public bool Initialized;
    }
}
