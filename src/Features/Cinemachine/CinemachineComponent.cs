/*
 * A component holding an entity's Cinemachine camera reference.
 */
using Scellecs.Morpeh;
using Unity.Cinemachine;

namespace Features.Cinemachine
{
    public struct CinemachineComponent : IComponent
    {
        public CinemachineCamera Camera;
    }
}
