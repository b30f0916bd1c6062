/*
 * On each physics step, deletes spell entities whose rigidbody reference compares equal to null.
 * In Unity that also covers a rigidbody whose object has been destroyed, so spell entities don't
 * outlive their scene objects.
 */
using System;
using Features.Movement.Components;
using GlobalTags;
using Scellecs.Morpeh;

namespace Features.Spells.Systems
{
    public class ClearSpellSystem : IFixedSystem, IInitializer, IDisposable
    {
        private Filter _filter;
        private Stash<RigidbodyComponent> _rigidbodyStash;

        public World World { get; set; }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<SpellTag>()
                .With<RigidbodyComponent>()
                .Build();

            _rigidbodyStash = World.GetStash<RigidbodyComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                if (_rigidbodyStash.Get(entity).Value == null)
                    World.RemoveEntity(entity);
            }
        }

        public void Dispose()
        {
        }
    }
}
