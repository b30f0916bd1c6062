/*
 * Looks up EasyTransition settings by transition type from an inspector-edited list.
 */
using System.Collections.Generic;
using System.Linq;
using EasyTransition;
using UnityEngine;

namespace Configs
{
  [CreateAssetMenu(fileName = "TransitionsSettings", menuName = "Configs/TransitionsSettings")]
  public class TransitionsSettings : ScriptableObject
  {
    [SerializeField] private List<TransitionEntry> transitions = new();

    public TransitionSettings Get(TransitionType type)
    {
      // With duplicate types, the first matching entry wins; a type with no entry returns null.
      return transitions.Where(entry => entry.type == type).Select(entry => entry.settings).FirstOrDefault();
    }
  }
}
