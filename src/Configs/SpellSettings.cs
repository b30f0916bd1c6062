/*
 * Looks up spell data by spell type from an inspector list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configs
{
  [CreateAssetMenu(fileName = "SpellSettings", menuName = "Configs/SpellSettings")]
  public class SpellSettings : ScriptableObject
  {

    [SerializeField] private List<SpellEntry> spells = new();
    public SpellData Get(SpellType type)
    {
      // The first matching entry wins, and a type with no entry returns the default of SpellData.
      return spells.Where(entry => entry.type == type).Select(entry => entry.data).FirstOrDefault();
    }
  }
}
