/*
 * Decides every frame whether each enemy can see the player, and switches its AI state to match.
 * It takes the first player-tagged entity, then for each enemy within viewDistance casts a ray
 * between eye-height points. An unblocked ray sets line of sight, stores the player position and
 * forces Combat. An enemy that had sight last frame, lost it and is still in Combat is sent to
 * investigate the last known position with a fresh search timer. These flags and positions drive
 * the AI, casting and input systems.
 */
using Configs;
using Features.Character.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Enemies
{
    public class EnemyPerceptionSystem : ISystem
    {
        public World World { get; set; }

        private Filter _enemyFilter;
        private Filter _playerFilter;

        private Stash<EnemyAiComponent> _aiStash;
        private Stash<TransformComponent> _transformStash;

        private readonly EnemySettingsSo _settings;

        public EnemyPerceptionSystem(EnemySettingsSo settings)
        {
            _settings = settings;
        }

        public void OnAwake()
        {
            _enemyFilter = World.Filter
                .With<EnemyTag>()
                .With<EnemyAiComponent>()
                .With<TransformComponent>()
                .Build();

            _playerFilter = World.Filter
                .With<PlayerTag>()
                .With<TransformComponent>()
                .Build();

            _aiStash = World.GetStash<EnemyAiComponent>();
            _transformStash = World.GetStash<TransformComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            // Find player transform
            Transform playerTransform = null;
            // Only the first matching player is used.
            foreach (var player in _playerFilter)
            {
                playerTransform = _transformStash.Get(player).Transform;
                break;
            }

            // With no live player transform, nothing is updated and every enemy keeps last frame's
            // sight flag and state.
            if (!playerTransform) return;

            var eyeOffset = Vector3.up * 0.7f; // eyes height
            var playerEyePos = playerTransform.position + eyeOffset;

            foreach (var entity in _enemyFilter)
            {
                ref var ai = ref _aiStash.Get(entity);
                var enemyTransform = _transformStash.Get(entity).Transform;
                var enemyEyePos = enemyTransform.position + eyeOffset;

                // LOS Calculation
                var dirToPlayer = playerEyePos - enemyEyePos;
                var distance = dirToPlayer.magnitude;
                
                var hadLOS = ai.HasLineOfSight;
                // Sight is cleared each frame and must be re-proven by the raycast; the previous
                // value is kept in hadLOS to detect the moment sight is lost.
                ai.HasLineOfSight = false;

                if (distance <= _settings.viewDistance)
                {
                    var dir = dirToPlayer.normalized;

                    // 360-degree stealth sense raycast
                    Debug.DrawRay(enemyEyePos, dir * distance, Color.blue);
                    // Any collider on the obstacleMask layers between the two eye points blocks
                    // sight.
                    if (!Physics.Raycast(enemyEyePos, dir, distance, _settings.obstacleMask))
                    {
                        ai.HasLineOfSight = true;
                        // The stored position is at the player's feet, without the eye offset;
                        // casting and combat movement aim at it.
                        ai.LastKnownPlayerPosition = playerTransform.position;
                        ai.State = EnemyState.Combat;
                        
                        // Start strafing pattern
                        if (ai.StrafeDirection == 0f)
                        {
                            // A zero direction means strafing was never seeded, so the first
                            // sighting picks a side and duration; later changes come from
                            // EnemyInputSystem.
                            ai.StrafeDirection = Random.value < 0.5f ? -1f : 1f;
                            ai.StrafeTimer = Random.Range(_settings.minStrafeTime, _settings.maxStrafeTime);
                        }
                    }
                }

                // if Lost LOS directional return to last known pos
                if (hadLOS && !ai.HasLineOfSight && ai.State == EnemyState.Combat)
                {
                    // Sight loss moves to investigation only once, on the frame sight drops, and
                    // only from Combat.
                    ai.State = EnemyState.InvestigateLastKnown;
                    ai.SearchTimer = _settings.searchTimeAtLastKnownPos;
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
