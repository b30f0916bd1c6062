/*
 * Gives other code direct references to a spell's Rigidbody and collision detector.
 */
using UnityEngine;

namespace Features.Spells.MonoBeh
{
    public class SpellView : MonoBehaviour
    {
        public Rigidbody Rigidbody;
        public SpellCollisionDetector CollisionDetector;
    }
}
