/*
 * Resolves damage request entities, one request per entity, and deletes each request once it is
 * handled. A request aimed at a disposed entity, one without health or one already tagged dead is
 * dropped without effect. Otherwise the damage is rolled for a crit, reduced by armor after
 * penetration, subtracted from current health clamped at zero, and logged. The target is tagged
 * dead when its health reaches zero. Enemy targets also get their flash timer started or
 * restarted, which DamageFlashSystem consumes; DeathSystem picks up the dead tag.
 */
using Configs;
using Features.Health.Components;
using Features.Health.Requests;
using Features.Character.Components;
using Features.Stats.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Health.Systems
{
    public class ApplyDamageSystem : ISystem, IInitializer
    {
        public World World { get; set; }
        
        private Filter _filter;
        private Stash<DamageRequest> _requestStash;
        private Stash<HealthComponent> _healthStash;
        private Stash<StatsComponent> _statsStash;
        private Stash<DeadTag> _deadStash;
        private Stash<TransformComponent> _transformStash;      // нужен для имён целей в логе
        private Stash<DamageFlashComponent> _flashStash;        // запуск/сброс мигания
        private Stash<EnemyTag> _enemyTagStash;                 // мигание только у врагов

        private readonly EnemySettingsSo _enemySettings;        // длительность мигания

        // конструктор с внедрением настроек
        public ApplyDamageSystem(EnemySettingsSo enemySettings)
        {
            _enemySettings = enemySettings;
        }

        public void OnAwake()
        {
            _filter = World.Filter.With<DamageRequest>().Build();
            _requestStash = World.GetStash<DamageRequest>();
            _healthStash = World.GetStash<HealthComponent>();
            _statsStash = World.GetStash<StatsComponent>();
            _deadStash = World.GetStash<DeadTag>();
            _transformStash = World.GetStash<TransformComponent>();
            _flashStash = World.GetStash<DamageFlashComponent>();
            _enemyTagStash = World.GetStash<EnemyTag>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var requestEntity in _filter)
            {
                ref var damageRequest = ref _requestStash.Get(requestEntity);
                var target = damageRequest.Target;

                // The dead check also stops stacked hits: if two requests hit the same target in
                // one frame and the first kills it, the second is dropped.
                if (World.IsDisposed(target) || !_healthStash.Has(target) || _deadStash.Has(target))
                {
                    World.RemoveEntity(requestEntity);
                    continue;
                }

                // --- Crit roll (Source — кто наносит урон, для трекинга флоу урона) ---
                var damage = damageRequest.Amount;
                // A chance of zero or less never crits; at 0.25 about one hit in four crits.
                var isCrit = damageRequest.CritChance > 0f && Random.value < damageRequest.CritChance;
                // Multipliers below 1 are raised to 1, so a crit never lowers damage.
                if (isCrit) damage *= Mathf.Max(1f, damageRequest.CritMultiplier);

                // --- Armor + Armor Penetration (защитная сторона) ---
                var armor = 0f;
                // The maximum health is only used in the log, and shows 0 for targets without
                // stats.
                var maxHp = 0f;
                if (_statsStash.Has(target))
                {
                    ref var stats = ref _statsStash.Get(target);
                    armor = stats.Armor;
                    maxHp = stats.MaxHealth;
                }
                // Penetration above the target's armor leaves armor at zero, never negative.
                armor = Mathf.Max(0f, armor - damageRequest.ArmorPenetration);
                
                ref var health = ref _healthStash.Get(target);
                // Armor is subtracted as a flat amount. Example: base 20 with a x2 crit gives 40;
                // armor 15 with penetration 5 leaves 10; final damage is 30. Damage below armor
                // becomes 0, but the flash and log still happen.
                damage = Mathf.Max(0f, damage - armor);
                health.Current = Mathf.Max(0f, health.Current - damage);

                // отладочный лог для трекинга урона (кинул — снял — вычел — осталось)
                Debug.Log($"[Damage] {NameOf(damageRequest.Source)} -> {NameOf(target)} | " +
                          $"base={damageRequest.Amount:F1}, crit={(isCrit ? $"x{damageRequest.CritMultiplier:F1}" : "no")}, " +
                          $"armor={armor:F1}, pen={damageRequest.ArmorPenetration:F1}, final={damage:F1} | " +
                          $"HP {health.Current:F1}/{maxHp:F1}" +
                          (health.Current <= 0f ? " -> DEAD" : ""));

                // белое мигание врагов при любом уроне
                if (_enemyTagStash.Has(target))
                {
                    // A flash already running is restarted at full duration and keeps its cached
                    // renderer data.
                    if (_flashStash.Has(target))
                        _flashStash.Get(target).Timer = _enemySettings.flashDuration;
                    else
                        _flashStash.Add(target).Timer = _enemySettings.flashDuration;
                }

                // The target is only tagged here; removing it is left to DeathSystem.
                if (health.Current <= 0f)
                    _deadStash.Add(target);
                
                World.RemoveEntity(requestEntity);
            }
        }

        /// <summary>
        /// Gives a readable name for the log: "none" for a disposed entity, else the transform's
        /// GameObject name, else the entity id.
        /// </summary>
        private string NameOf(Entity entity)
        {
            if (World.IsDisposed(entity)) return "none";
            if (_transformStash.Has(entity))
            {
                var t = _transformStash.Get(entity).Transform;
                if (t) return t.name;
            }
            return $"Entity#{entity.Id}";
        }

        public void Dispose()
        {
        }
    }
}
