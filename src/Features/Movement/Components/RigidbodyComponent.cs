/*
 * Wraps a Unity Rigidbody reference so systems can drive its velocity.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Movement.Components
{
    public struct RigidbodyComponent : IComponent
    {
        public Rigidbody Value { get; set; }
    }
}
