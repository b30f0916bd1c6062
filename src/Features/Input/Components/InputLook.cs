/*
 * A component holding the latest look input as a 2D vector.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Input.Components
{
    public struct InputLookComponent : IComponent
    {
        public Vector2 LookVector;
    }
}
