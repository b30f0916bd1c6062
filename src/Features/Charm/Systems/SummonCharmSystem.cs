/*
 * Turns each summon request into a visible effect. The pool parent's child whose index equals the
 * spell type's integer value is either shown in place or cloned. It is placed at the request's x
 * and z at height 3, and the request component is then removed so it is handled only once.
 */
using Features.Charm.Components;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Charm.Systems
{
    public class SummonCharmSystem : ISystem
    {
        private Filter _filter;
        public World World { get; set; }

        private Stash<SummonCharmComponent> _summonCharmStash;
        
        private readonly Transform _particlePoolParent;
        
        public SummonCharmSystem(Transform particlePoolParent)
        {
            _particlePoolParent = particlePoolParent;
        }

        public void OnAwake()
        {
            _filter = World.Filter.With<SummonCharmComponent>().Build();
            _summonCharmStash = World.GetStash<SummonCharmComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (Entity entity in _filter)
            {
                ref SummonCharmComponent summonCharmComponent = ref _summonCharmStash.Get(entity);

                int spellType = (int)summonCharmComponent.SpellType;

                // The pool parent needs a child at every index a spell type can map to; the order
                // of its children defines that mapping.
                Transform particle = _particlePoolParent.GetChild(spellType);

                Vector3 plantPos = new Vector3(summonCharmComponent.Position.x, 3f, summonCharmComponent.Position.z);
                
                // Index 0 reuses its pooled child by activating and moving it, so a repeat request
                // relocates the same object. Higher indexes instantiate a new active copy each
                // time.
                if (spellType > 0)
                {
                    Object.Instantiate(particle.gameObject, plantPos, particle.rotation).SetActive(true);
                }
                else
                {
                    particle.gameObject.SetActive(true);
                    particle.position = plantPos;
                }
                
                _summonCharmStash.Remove(entity);
            }
        }
        
        public void Dispose()
        {
        }
    }
}
