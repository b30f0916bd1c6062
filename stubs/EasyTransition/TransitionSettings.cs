// Stand-in for the EasyTransition package: TransitionSettings, the asset that names a transition, written from its callers in src/.
using UnityEngine;

namespace EasyTransition
{
    /// <summary>Names a transition; its name is all that is used.</summary>
    public class TransitionSettings : ScriptableObject
    {
    }
}
