/*
 * State for a damage flash: overall and phase timers, which colour phase is shown, and
 * per-renderer arrays of original and flash materials to swap between.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Health.Components
{
    public struct DamageFlashComponent : IComponent
    {
        public float Timer; 
        public float PhaseTimer;
        public bool IsWhite;
        
        public Renderer[] Renderers; 
        public Material[][] OriginalMaterials; 
        public Material[][] FlashMaterials;
    }
}
