/*
 * Holds a ButtonTypes value set in the Inspector for this object.
 */
using Features.Raycast.Data;
using UnityEngine;

namespace Features.Raycast.Views
{
    public class ButtonView : MonoBehaviour
    {
        public ButtonTypes buttonType;
    }
}
