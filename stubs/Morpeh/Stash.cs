// Stand-in for the Morpeh package (Scellecs.Morpeh), written from its callers.
using System;
using System.Collections.Generic;

namespace Scellecs.Morpeh
{
    /// <summary>What the world and filters need from a stash without knowing its component type.</summary>
    internal interface IStash
    {
        bool Has(Entity entity);
        void RemoveEntityId(int id);
        int Count { get; }
        void CollectIds(List<int> into);
    }

    /// <summary>
    /// Components of one type for one world. Changes apply at once. Values live in fixed-size pages that are
    /// never moved or compacted, so a ref returned by Add/Get stays valid while other entities are added or removed.
    /// </summary>
    public sealed class Stash<T> : IStash where T : struct, IComponent
    {
        private const int PageSize = 256;

        private readonly World _world;
        private readonly Dictionary<int, int> _slotById = new Dictionary<int, int>();
        private readonly List<T[]> _pages = new List<T[]>();
        private readonly Stack<int> _freeSlots = new Stack<int>();
        private int _slotsUsed;

        internal Stash(World world)
        {
            _world = world;
        }

        int IStash.Count => _slotById.Count;

        /// <summary>Adds a default component (or resets an existing one to default) and returns a ref to it.</summary>
        public ref T Add(Entity entity)
        {
            ref T value = ref Slot(SlotFor(entity));
            value = default;
            return ref value;
        }

        /// <summary>Adds the component with the given value (overwrites an existing one).</summary>
        public void Add(Entity entity, in T value)
        {
            Slot(SlotFor(entity)) = value;
        }

        public ref T Get(Entity entity)
        {
            if (!_slotById.TryGetValue(entity.Id, out int slot))
            {
                throw new InvalidOperationException(
                    $"[Morpeh] {entity} has no {typeof(T).Name} (Get on a missing component).");
            }

            return ref Slot(slot);
        }

        public bool Has(Entity entity) => _slotById.ContainsKey(entity.Id);

        public bool Remove(Entity entity) => RemoveId(entity.Id);

        public bool IsEmpty() => _slotById.Count == 0;

        void IStash.RemoveEntityId(int id) => RemoveId(id);

        void IStash.CollectIds(List<int> into) => into.AddRange(_slotById.Keys);

        private bool RemoveId(int id)
        {
            if (!_slotById.Remove(id, out int slot)) return false;
            Slot(slot) = default; // drop references the component held
            _freeSlots.Push(slot);
            return true;
        }

        private int SlotFor(Entity entity)
        {
            if (_world.IsDisposed(entity))
            {
                throw new InvalidOperationException(
                    $"[Morpeh] Add {typeof(T).Name} on a dead or default entity ({entity}).");
            }

            if (_slotById.TryGetValue(entity.Id, out int slot)) return slot;

            if (_freeSlots.Count > 0)
            {
                slot = _freeSlots.Pop();
            }
            else
            {
                slot = _slotsUsed++;
                if (slot / PageSize >= _pages.Count) _pages.Add(new T[PageSize]);
            }

            _slotById[entity.Id] = slot;
            return slot;
        }

        private ref T Slot(int slot) => ref _pages[slot / PageSize][slot % PageSize];
    }
}
