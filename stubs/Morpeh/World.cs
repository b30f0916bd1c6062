// Stand-in for the Morpeh package (Scellecs.Morpeh), written from its callers.
using System;
using System.Collections.Generic;

namespace Scellecs.Morpeh
{
    /// <summary>
    /// Entities, one stash per component type, and the systems groups that run on Update/FixedUpdate.
    /// Every change applies at once, so Commit has nothing left to do.
    /// </summary>
    public sealed class World
    {
        private static World _default;

        private readonly HashSet<int> _alive = new HashSet<int>();
        private readonly Dictionary<Type, IStash> _stashes = new Dictionary<Type, IStash>();
        private readonly List<IStash> _stashList = new List<IStash>();
        private readonly List<(int Order, SystemsGroup Group)> _groups = new List<(int Order, SystemsGroup Group)>();
        private int _lastId;

        private World()
        {
        }

        /// <summary>The world the game uses; made on first use.</summary>
        public static World Default => _default ??= new World();

        public FilterBuilder Filter => new FilterBuilder(this, Array.Empty<IStash>(), Array.Empty<IStash>());

        public Entity CreateEntity()
        {
            var entity = new Entity(++_lastId);
            _alive.Add(entity.Id);
            return entity;
        }

        /// <summary>Removes the entity and all its components; does nothing if it is not alive.</summary>
        public void RemoveEntity(Entity entity)
        {
            if (!_alive.Remove(entity.Id)) return;
            foreach (IStash stash in _stashList) stash.RemoveEntityId(entity.Id);
        }

        /// <summary>True when the entity is not alive (removed, or never created, such as default).</summary>
        public bool IsDisposed(Entity entity) => !_alive.Contains(entity.Id);

        public Stash<T> GetStash<T>() where T : struct, IComponent
        {
            if (_stashes.TryGetValue(typeof(T), out IStash stash)) return (Stash<T>)stash;
            var created = new Stash<T>(this);
            _stashes.Add(typeof(T), created);
            _stashList.Add(created);
            return created;
        }

        public SystemsGroup CreateSystemsGroup() => new SystemsGroup(this);

        /// <summary>Groups run by ascending order, then in the order they were added.</summary>
        public void AddSystemsGroup(int order, SystemsGroup group)
        {
            _groups.Insert(_groups.FindLastIndex(g => g.Order <= order) + 1, (order, group));
        }

        public void RemoveSystemsGroup(SystemsGroup group)
        {
            _groups.RemoveAll(g => ReferenceEquals(g.Group, group));
        }

        /// <summary>Changes already applied when made; kept for the callers.</summary>
        public void Commit()
        {
        }

        /// <summary>Called by the engine loop every frame: awakes new systems, then runs the non-fixed ones.</summary>
        public void Update(float deltaTime) => RunGroups(deltaTime, fixedStep: false);

        /// <summary>Called by the engine loop every fixed step: awakes new systems, then runs the IFixedSystems.</summary>
        public void FixedUpdate(float deltaTime) => RunGroups(deltaTime, fixedStep: true);

        internal void CollectAliveIds(List<int> into) => into.AddRange(_alive);

        private void RunGroups(float deltaTime, bool fixedStep)
        {
            foreach (var entry in _groups.ToArray())
            {
                if (!_groups.Exists(g => ReferenceEquals(g.Group, entry.Group))) continue; // removed by an earlier group during this update
                entry.Group.Run(deltaTime, fixedStep);
            }
        }
    }
}
