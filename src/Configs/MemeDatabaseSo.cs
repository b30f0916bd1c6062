/*
 * Holds a meme prefab, its sprite pool and a spawn probability limited to 0–1 in the inspector.
 */
using UnityEngine;

namespace Configs
{
  [CreateAssetMenu(fileName = "MemeDatabase", menuName = "Configs/Meme Database")]
  public class MemeDatabaseSo : ScriptableObject
  {
    public GameObject MemePrefab;
    
    public Sprite[] MemeSprites;
    
    [Range(0, 1)] public float SpawnChance = 1f;
  }
}
