// Stand-in for the Morpeh package (Scellecs.Morpeh), written from its callers.
using System;
using System.Collections.Generic;

namespace Scellecs.Morpeh
{
    /// <summary>Runs OnAwake once, before the first update of the group it is in.</summary>
    public interface IInitializer : IDisposable
    {
        World World { get; set; }

        void OnAwake();
    }

    /// <summary>Runs OnUpdate every World.Update.</summary>
    public interface ISystem : IInitializer
    {
        void OnUpdate(float deltaTime);
    }

    /// <summary>Runs OnUpdate every World.FixedUpdate instead.</summary>
    public interface IFixedSystem : ISystem
    {
    }

    /// <summary>
    /// Initialisers and systems of one world. Items added since the last update are given World and OnAwake
    /// (initialisers first, then systems, in the order added) before the group's next update.
    /// </summary>
    public sealed class SystemsGroup : IDisposable
    {
        private readonly World _world;
        private readonly List<IInitializer> _initializers = new List<IInitializer>();
        private readonly List<ISystem> _systems = new List<ISystem>();
        private readonly List<IInitializer> _pendingInitializers = new List<IInitializer>();
        private readonly List<ISystem> _pendingSystems = new List<ISystem>();
        private bool _disposed;

        internal SystemsGroup(World world)
        {
            _world = world;
        }

        public void AddInitializer(IInitializer initializer)
        {
            _initializers.Add(initializer);
            _pendingInitializers.Add(initializer);
        }

        public void AddSystem(ISystem system)
        {
            _systems.Add(system);
            _pendingSystems.Add(system);
        }

        /// <summary>Disposes every initialiser and system once.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (IInitializer initializer in _initializers)
            {
                if (done.Add(initializer)) initializer.Dispose();
            }

            foreach (ISystem system in _systems)
            {
                if (done.Add(system)) system.Dispose();
            }
        }

        internal void Run(float deltaTime, bool fixedStep)
        {
            if (_disposed) return;
            AwakePending();

            foreach (ISystem system in _systems.ToArray())
            {
                if (_disposed) return;
                if (system is IFixedSystem == fixedStep) system.OnUpdate(deltaTime);
            }
        }

        private void AwakePending()
        {
            while (_pendingInitializers.Count > 0 || _pendingSystems.Count > 0)
            {
                var initializers = _pendingInitializers.ToArray();
                var systems = _pendingSystems.ToArray();
                _pendingInitializers.Clear();
                _pendingSystems.Clear();

                foreach (IInitializer initializer in initializers)
                {
                    initializer.World = _world;
                    initializer.OnAwake();
                }

                foreach (ISystem system in systems)
                {
                    system.World = _world;
                    system.OnAwake();
                }
            }
        }
    }
}
