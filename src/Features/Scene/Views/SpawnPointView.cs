/*
 * Marks a spawn location; SpawnPointInitSystem matches its Id, falling back to "default".
 */
using UnityEngine;

namespace Features.Scene.Views
{
    public class SpawnPointView : MonoBehaviour
    {
        public string Id;
    }
}
