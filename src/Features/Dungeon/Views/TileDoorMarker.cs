/*
 * Empty MonoBehaviour with no fields or methods; it only marks the GameObject that carries it.
 */
using UnityEngine;

namespace Features.Dungeon.Views
{
    public class TileDoorMarker : MonoBehaviour
    {
    }
}
