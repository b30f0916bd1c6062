/*
 * Applies a spell's hit when its trigger collider touches something. A non-friendly linked target
 * gets a DamageRequest entity, and if HitRadius is positive, nearby non-friendly entities are
 * added until MaxTargets distinct entities have been hit. Every contact except friendly or removed
 * ones requests a charm summon at the spell's position; a contact with a collider lacking an
 * EntityLink, or one that brings the hit count to MaxTargets, destroys the spell's parent object.
 */
using System.Collections.Generic;
using Configs;
using Features.Charm.Components;
using Features.Health.Requests;
using Scellecs.Morpeh;
using UnityEngine;
using Utils;

namespace Features.Spells.MonoBeh
{
    [RequireComponent(typeof(Collider))]
    public class SpellCollisionDetector : MonoBehaviour
    {
        public World World { get; set; }
        public SpellType SpellType { get; set; }
        public bool CasterIsEnemy { get; set; }
        public Entity Caster { get; set; }
        public float Damage { get; set; }
        public float CritChance { get; set; }
        public float CritMultiplier { get; set; } = 2f;
        public float ArmorPenetration { get; set; }
        public int MaxTargets { get; set; } = 1;
        public float HitRadius { get; set; }

        /// <summary>
        /// Tracks targets already damaged, so one entity is never damaged twice by this spell, even
        /// if it re-enters or also falls in the splash sphere.
        /// </summary>
        private readonly HashSet<Entity> _hitEntities = new();
        private int _hits;

        private void OnTriggerEnter(Collider col)
        {
            if (World == null) return;

            var link = col.GetComponentInParent<EntityLink>();
            if (link != null)
            {
                if (World.IsDisposed(link.Entity) || IsFriendly(link)) return;

                DealDamage(link.Entity);
                SplashDamage();

                // Below MaxTargets the spell stays alive for more contacts; with the default
                // MaxTargets of 1 the first hit reaches the limit and the spell is destroyed. E.g.
                // MaxTargets 3 with splash catching two more targets ends at 3 hits on the first
                // contact.
                if (_hits < MaxTargets)
                {
                    SummonCharm();
                    return;
                }
            }

            SummonCharm();
            Destroy(transform.parent.gameObject);
        }

        private bool IsFriendly(EntityLink link)
        {
            // Only the caster's own faction counts as friendly; every other faction is a valid
            // target.
            return CasterIsEnemy
                ? link.Faction == EntityFaction.Enemy
                : link.Faction == EntityFaction.Player;
        }

        private void DealDamage(Entity target)
        {
            if (!_hitEntities.Add(target)) return;

            var request = World.CreateEntity();
            ref var req = ref World.GetStash<DamageRequest>().Add(request);
            req.Target = target;
            req.Source = Caster;
            req.Amount = Damage;
            req.CritChance = CritChance;
            req.CritMultiplier = CritMultiplier;
            req.ArmorPenetration = ArmorPenetration;
            req.SpellType = SpellType;
            _hits++;
        }

        private void SplashDamage()
        {
            if (HitRadius <= 0 || _hits >= MaxTargets) return;

            var colliders = Physics.OverlapSphere(transform.position, HitRadius);
            foreach (var col in colliders)
            {
                if (_hits >= MaxTargets) break;

                var link = col.GetComponentInParent<EntityLink>();
                if (link == null || World.IsDisposed(link.Entity) || IsFriendly(link)) continue;

                DealDamage(link.Entity);
            }
        }

        private void SummonCharm()
        {
            var charmRequest = World.CreateEntity();
            World.GetStash<SummonCharmComponent>().Add(charmRequest,
                new SummonCharmComponent(SpellType, transform.position));
        }
    }
}
