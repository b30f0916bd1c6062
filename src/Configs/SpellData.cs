using Features.Stats.Components;
using UnityEngine;

namespace Configs
{
  [CreateAssetMenu(fileName = "SpellSettings", menuName = "Spell/New Spell", order = 1)]
  public class SpellData : ScriptableObject
  {
    public GameObject Prefab;
    public StatsComponent Stats;
    [Tooltip("Радиус поражения вокруг точки попадания. 0 - только прямое попадание")]
    public float HitRadius;
    public float Cooldown;

    [Header("Projectile")]
    [Tooltip("Сколько целей может поразить один снаряд (1 - обычный выстрел)")]
    public int MaxTargets = 1;
  }
}
