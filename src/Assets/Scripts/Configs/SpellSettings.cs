using System.Collections.Generic;
using System.Linq;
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

  [CreateAssetMenu(fileName = "SpellSettings", menuName = "Configs/SpellSettings")]
  public class SpellSettings : ScriptableObject
  {

    [SerializeField] private List<SpellEntry> spells = new();
    public SpellData Get(SpellType type)
    {
      return spells.Where(entry => entry.type == type).Select(entry => entry.data).FirstOrDefault();
    }
  }
}
