/*
 * Maps tile types to safe and unsafe prefab variants and holds the separate start and end tiles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configs
{
  [CreateAssetMenu(fileName = "DungeonPrefabs", menuName = "Configs/DungeonPrefabs")]
  public class DungeonPrefabs : ScriptableObject
  {
    [Header("Special Tiles")]
    [SerializeField] private GameObject startTilePrefab;
    [SerializeField] private GameObject endTilePrefab;
    [SerializeField] private List<TilePrefabs> prefabs = new();

    /// <summary>
    /// The first entry whose type matches wins; with safe false the unsafe prefab is used if
    /// assigned, otherwise the safe one; no matching entry returns null.
    /// </summary>
    public GameObject Get(TileType type, bool safe)
    {
      return prefabs.Where(entry => entry.tileType == type)
      .Select(entry => safe ? entry.safeTilePrefab : entry.unsafeTilePrefab ? entry.unsafeTilePrefab : entry.safeTilePrefab).FirstOrDefault();
    }

    public GameObject GetStart()
    {
      return startTilePrefab;
    }

    public GameObject GetEnd()
    {
      return endTilePrefab;
    }
  }
}
