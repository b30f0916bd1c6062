/*
 * Blinks an entity's renderers between their own materials and one shared white material while its
 * damage flash timer runs. On the first frame a flash component is seen, it collects all child
 * renderers and caches their original shared materials plus equal-length arrays filled with the
 * white material. Each frame the timer counts down; every flashInterval the renderers toggle
 * between the two sets. When the timer ends, the originals are restored and the component removed.
 * ApplyDamageSystem sets and restarts the timer.
 */
using Configs;
using Features.Character.Components;
using Features.Health.Components;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Health.Systems
{
    public class DamageFlashSystem : ISystem
    {
        private Filter _filter;
        private Stash<DamageFlashComponent> _flashStash;
        private Stash<TransformComponent> _transformStash;
        /// <summary>
        /// One white material is shared by every flashing entity and destroyed in Dispose.
        /// </summary>
        private Material _flashMaterial;
        private readonly EnemySettingsSo _enemySettings;
        public World World { get; set; }

        public DamageFlashSystem(EnemySettingsSo enemySettings)
        {
            _enemySettings = enemySettings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<DamageFlashComponent>()
                .With<TransformComponent>()
                .Build();

            _flashStash = World.GetStash<DamageFlashComponent>();
            _transformStash = World.GetStash<TransformComponent>();

            // Tries the Universal Render Pipeline unlit shader first, then the built-in unlit
            // color shader.
            var shader = Shader.Find("Universal Render Pipeline/Unlit");
            if (shader == null)
                shader = Shader.Find("Unlit/Color");

            _flashMaterial = new Material(shader) { color = Color.white };
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var flash = ref _flashStash.Get(entity);

                // A null Renderers field marks a flash that has not been set up yet; a restarted
                // flash skips this and reuses its cache.
                if (flash.Renderers == null)
                {
                    var transform = _transformStash.Get(entity).Transform;
                    if (!transform)
                    {
                        // An entity whose transform is gone just loses the flash, with no material
                        // changes.
                        _flashStash.Remove(entity);
                        continue;
                    }

                    flash.Renderers = transform.GetComponentsInChildren<Renderer>();
                    flash.OriginalMaterials = new Material[flash.Renderers.Length][];
                    flash.FlashMaterials = new Material[flash.Renderers.Length][];

                    for (var i = 0; i < flash.Renderers.Length; i++)
                    {
                        flash.OriginalMaterials[i] = flash.Renderers[i].sharedMaterials;
                        flash.FlashMaterials[i] = new Material[flash.OriginalMaterials[i].Length];
                        for (var j = 0; j < flash.FlashMaterials[i].Length; j++)
                            flash.FlashMaterials[i][j] = _flashMaterial;
                    }

                    flash.IsWhite = false;
                    // A phase timer of zero makes the renderers turn white on this same frame.
                    flash.PhaseTimer = 0f;
                }

                flash.Timer -= deltaTime;
                if (flash.Timer <= 0f)
                {
                    // The originals are restored even if they are already showing, so the end
                    // state never depends on the phase.
                    SetMaterials(in flash, false);
                    _flashStash.Remove(entity);
                }
                else
                {
                    flash.PhaseTimer -= deltaTime;
                    if (flash.PhaseTimer <= 0f)
                    {
                        flash.IsWhite = !flash.IsWhite;
                        SetMaterials(in flash, flash.IsWhite);
                        // With flashDuration 0.3 and flashInterval 0.1, the renderers go white at
                        // once, swap back near 0.1, go white near 0.2, and are restored at 0.3.
                        flash.PhaseTimer = _enemySettings.flashInterval;
                    }
                }
            }
        }

        /// <summary>
        /// Swaps whole shared-material arrays per renderer, skipping renderers that have been
        /// destroyed.
        /// </summary>
        private static void SetMaterials(in DamageFlashComponent flash, bool white)
        {
            for (var i = 0; i < flash.Renderers.Length; i++)
            {
                var renderer = flash.Renderers[i];
                if (renderer != null)
                    renderer.sharedMaterials = white ? flash.FlashMaterials[i] : flash.OriginalMaterials[i];
            }
        }

        public void Dispose()
        {
            if (_flashMaterial != null)
                Object.Destroy(_flashMaterial);
        }
    }
}
