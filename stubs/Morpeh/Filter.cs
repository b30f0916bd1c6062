// Stand-in for the Morpeh package (Scellecs.Morpeh), written from its callers.
using System.Collections;
using System.Collections.Generic;

namespace Scellecs.Morpeh
{
    /// <summary>Collects With/Without component types; each call returns a new builder.</summary>
    public sealed class FilterBuilder
    {
        private readonly World _world;
        private readonly IStash[] _with;
        private readonly IStash[] _without;

        internal FilterBuilder(World world, IStash[] with, IStash[] without)
        {
            _world = world;
            _with = with;
            _without = without;
        }

        public FilterBuilder With<T>() where T : struct, IComponent =>
            new FilterBuilder(_world, Append(_with, _world.GetStash<T>()), _without);

        public FilterBuilder Without<T>() where T : struct, IComponent =>
            new FilterBuilder(_world, _with, Append(_without, _world.GetStash<T>()));

        public Filter Build() => new Filter(_world, _with, _without);

        private static IStash[] Append(IStash[] stashes, IStash stash)
        {
            var result = new IStash[stashes.Length + 1];
            stashes.CopyTo(result, 0);
            result[stashes.Length] = stash;
            return result;
        }
    }

    /// <summary>
    /// The alive entities that have every With component and no Without component, taken when a foreach
    /// starts, in ascending Id order. Systems may add and remove components and entities while iterating;
    /// entities that die during the iteration are skipped.
    /// </summary>
    public sealed class Filter : IEnumerable<Entity>
    {
        private readonly World _world;
        private readonly IStash[] _with;
        private readonly IStash[] _without;

        internal Filter(World world, IStash[] with, IStash[] without)
        {
            _world = world;
            _with = with;
            _without = without;
        }

        public IEnumerator<Entity> GetEnumerator()
        {
            // This stub fixes the matches when iteration starts and sees changes at once, unlike
            // Morpeh, whose filters update only on World.Commit.
            List<Entity> snapshot = Snapshot();
            return Iterate(snapshot);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IEnumerator<Entity> Iterate(List<Entity> snapshot)
        {
            foreach (Entity entity in snapshot)
            {
                if (!_world.IsDisposed(entity)) yield return entity;
            }
        }

        private List<Entity> Snapshot()
        {
            // Start from the smallest With stash (or every alive entity when there is none).
            var ids = new List<int>();
            IStash smallest = null;
            foreach (IStash stash in _with)
            {
                if (smallest == null || stash.Count < smallest.Count) smallest = stash;
            }

            if (smallest != null) smallest.CollectIds(ids);
            else _world.CollectAliveIds(ids);

            ids.Sort();
            var result = new List<Entity>(ids.Count);
            foreach (int id in ids)
            {
                var entity = new Entity(id);
                if (Matches(entity)) result.Add(entity);
            }

            return result;
        }

        private bool Matches(Entity entity)
        {
            if (_world.IsDisposed(entity)) return false;
            foreach (IStash stash in _with)
            {
                if (!stash.Has(entity)) return false;
            }

            foreach (IStash stash in _without)
            {
                if (stash.Has(entity)) return false;
            }

            return true;
        }
    }
}
