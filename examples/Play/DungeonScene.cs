// The DungeonTest scene: GameStartup with its context, the shared views, spells and charms, an enemy, the room
// prefabs (door markers at the middle of their outer edges, a meme marker, the End button in the end room), a
// bridge and a meme. Rooms are built around their centre, their cells a tile spacing apart.
using System.Linq;
using Bootstrap;
using Configs;
using Contexts;
using Features.Dungeon.Views;
using Features.Raycast.Data;
using Features.Raycast.Views;
using Features.Stats.Components;
using UnityEngine;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// The context is filled field by field before GameStartup is added and handed it;
        /// worldSettingsSo must be set before the dungeon prefabs, which read their door spacing
        /// from it.
        /// </summary>
        private static void Dungeon()
        {
            var prefabs = PrefabRoot();
            var startUp = Obj("GameStartup");
            var context = startUp.AddComponent<GameContext>();
            context.playerPrefab = PlayerPrefab(prefabs);
            context.cameraPrefab = CameraPrefab(prefabs);
            context.enemyPrefab = EnemyPrefab(prefabs);
            context.spellParent = SpellParent();
            context.wheelView = WheelView();
            context.silenceStatusView = SilenceStatusView();
            context.healthBarView = HealthBarView();
            context.worldSettingsSo = WorldSettings();
            context.transitionSettings = Transitions();
            context.spellSettings = SpellSettings(prefabs);
            context.enemySettingsSo = ScriptableObject.CreateInstance<EnemySettingsSo>(); // no walls: obstacleMask stays empty
            context.enemySettingsSo.enemyStats = new StatsComponent { MaxHealth = 30, Damage = 2, Armor = 2, CritMultiplier = 2 };
            context.audioContext = Audio();
            context.audioSettingsSo = AudioSettings();
            // The step is corridorLength + tileSize, so with, say, a corridor of 6 and a tile of
            // 4, cells lie 10 apart and a one-cell room's forward door sits at (0, 0, 5).
            context.dungeonPrefabs = DungeonPrefabs(prefabs, context.worldSettingsSo.corridorLength + context.worldSettingsSo.tileSize);
            context.memeDatabase = ScriptableObject.CreateInstance<MemeDatabaseSo>();
            // The meme prefab pairs a SpriteRenderer with a BoxCollider, resized on the next line
            // to a 2 x 2 face only 0.2 deep.
            context.memeDatabase.MemePrefab = Obj("Meme", prefabs, default, typeof(SpriteRenderer), typeof(BoxCollider));
            context.memeDatabase.MemePrefab.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
            // Both sprites are blank and differ only in the name passed to Named.
            context.memeDatabase.MemeSprites = new[] { Named(new Sprite(), "Doge"), Named(new Sprite(), "Trollface") };
            Set(startUp.AddComponent<GameStartup>(), "gameContext", context);
        }

        /// <summary>
        /// The controller's centre and the red body are both raised 1 m, so the prefab's pivot sits
        /// below them.
        /// </summary>
        private static GameObject EnemyPrefab(Transform prefabs)
        {
            var enemy = Obj("Enemy", prefabs, default, typeof(CharacterController));
            enemy.GetComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
            var body = Obj("Body", enemy.transform, new Vector3(0f, 1f, 0f), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            body.sharedMaterial = Named(new Material(Shader.Find("Standard")) { color = Color.red }, "EnemySkin");
            return enemy;
        }

        /// <summary>
        /// Layouts are in cell units around the room's centre: one cell, a 2 x 2 block offset by
        /// half a cell so its centre falls between the cells, and a row of three along x.
        /// </summary>
        private static DungeonPrefabs DungeonPrefabs(Transform prefabs, int step)
        {
            Vector3[] one = { Vector3.zero };
            Vector3[] square = { new(-0.5f, 0f, -0.5f), new(0.5f, 0f, -0.5f), new(-0.5f, 0f, 0.5f), new(0.5f, 0f, 0.5f) };
            Vector3[] row = { Vector3.left, Vector3.zero, Vector3.right };
            var end = Room(prefabs, "EndRoom", step, one);
            // The End button sits 3 m behind the end room's centre at 1.6 m, on the opposite side
            // from the meme marker that Room placed in front.
            var button = Obj("End", end.transform, new Vector3(0f, 1.6f, -3f), typeof(BoxCollider));
            button.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
            button.AddComponent<ButtonView>().buttonType = ButtonTypes.End;

            // Each shape yields a safe and an unsafe room named from the enum, such as
            // TwoByTwoSafe; the bridge is a bare object and gets no unsafe prefab, so that field
            // keeps its default.
            var entries = new[] { (TileType.OneByOne, one), (TileType.TwoByTwo, square), (TileType.ThreeByOne, row) }.Select(e => new TilePrefabs
            {
                tileType = e.Item1,
                safeTilePrefab = Room(prefabs, e.Item1 + "Safe", step, e.Item2),
                unsafeTilePrefab = Room(prefabs, e.Item1 + "Unsafe", step, e.Item2)
            }).Append(new TilePrefabs { tileType = TileType.Bridge, safeTilePrefab = Obj("Bridge", prefabs) }).ToList();

            var dungeon = ScriptableObject.CreateInstance<DungeonPrefabs>();
            Set(dungeon, "startTilePrefab", Room(prefabs, "StartRoom", step, one));
            Set(dungeon, "endTilePrefab", end);
            // Set hands back the object it filled, so the finished DungeonPrefabs is returned.
            return Set(dungeon, "prefabs", entries);
        }

        // A door marker at the middle of each outer edge of the cells (in cell units); the meme marker 3 m from the centre.
        private static GameObject Room(Transform prefabs, string name, int step, Vector3[] cells)
        {
            // A door goes on each side whose neighbouring cell is missing, found by exact
            // equality, which holds because halves and whole units add exactly. In the 2 x 2
            // block, cell (-0.5, 0, -0.5) has neighbours to the right and forward, so it gets
            // doors back and left, at (-0.5, 0, -1) and (-1, 0, -0.5) times step; the block gets 8
            // doors, the row 8 and the single cell 4.
            var room = Obj(name, prefabs);
            foreach (var cell in cells)
                foreach (var side in new[] { Vector3.forward, Vector3.right, Vector3.back, Vector3.left })
                    if (!cells.Contains(cell + side))
                        Obj("Door", room.transform, (cell + side * 0.5f) * step, typeof(TileDoorMarker));
            Obj("MemeMarker", room.transform, new Vector3(0f, 1.6f, 3f), typeof(TileMemeMarker));
            return room;
        }
    }
}
