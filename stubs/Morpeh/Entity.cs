// Stand-in for the Morpeh package (Scellecs.Morpeh), written from its callers.
using System;

namespace Scellecs.Morpeh
{
    /// <summary>Marker for component structs kept in a <see cref="Stash{T}"/>.</summary>
    public interface IComponent
    {
    }

    /// <summary>An entity handle. Ids start at 1 and are never reused; default (Id 0) is never alive.</summary>
    public readonly struct Entity : IEquatable<Entity>
    {
        public Entity(int id)
        {
            Id = id;
        }

        public int Id { get; }

        public bool Equals(Entity other) => Id == other.Id;

        public override bool Equals(object obj) => obj is Entity other && Equals(other);

        public override int GetHashCode() => Id;

        public override string ToString() => "Entity#" + Id;
    }
}
