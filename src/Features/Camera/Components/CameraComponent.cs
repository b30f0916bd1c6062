/*
 * A component holding the Unity camera used by a camera entity.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Camera.Components
{
    public struct CameraComponent : IComponent
    {
        /// <summary>
        /// Fully qualified because inside Features.Camera a bare Camera would resolve to that
        /// namespace.
        /// </summary>
        public UnityEngine.Camera Camera;
    }
}
