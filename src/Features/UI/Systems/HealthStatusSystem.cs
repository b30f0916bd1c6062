/*
 * Each frame pushes the health fraction of every player-tagged entity with a HealthComponent into
 * one HealthBarView, which then eases toward it; with several such entities, the last one iterated
 * sets the bar.
 */
using Features.Health.Components;
using Features.UI.Views;
using GlobalTags;
using Scellecs.Morpeh;

namespace Features.UI.Systems
{
    public class HealthStatusSystem : ISystem
    {
        private readonly HealthBarView _view;
        
        public World World { get; set; }

        private Filter _playerFilter;
        
        private Stash<HealthComponent> _healthStash;

        public HealthStatusSystem(HealthBarView view)
        {
            _view = view;
        }

        public void OnAwake()
        {
            _playerFilter = World.Filter.With<PlayerTag>().With<HealthComponent>().Build();

            _healthStash = World.GetStash<HealthComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _playerFilter)
            {
                ref var health = ref _healthStash.Get(entity);

                // The Max > 0 guard keeps a zero or negative maximum from being divided by, and
                // such an entity shows an empty bar.
                _view.SetHealth(health.Max > 0 ? health.Current / health.Max : 0);
            }
        }

        public void Dispose()
        {
            
        }
    }
}
