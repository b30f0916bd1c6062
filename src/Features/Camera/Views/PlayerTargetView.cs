/*
 * Empty marker component. The main menu context holds one, and AnimationTargetInitSystem registers
 * its transform as the player-target entity.
 */
using UnityEngine;

namespace Features.Camera.Views
{
    public class PlayerTargetView : MonoBehaviour
    {
        
    }
}
