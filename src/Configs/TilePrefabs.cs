/*
 * A serializable mapping from a tile footprint shape to its safe and unsafe prefab variants, plus
 * the TileType enum of shapes.
 */
using System;
using UnityEngine;
using Utils;

namespace Configs
{
    [Serializable]
    public struct TilePrefabs
    {
        public TileType tileType;
        public GameObject safeTilePrefab;
        public GameObject unsafeTilePrefab;
    }
    public enum TileType
    {
        OneByOne,
        TwoByTwo,
        ThreeByOne,
        OneByThree,
        Bridge
    }
}
