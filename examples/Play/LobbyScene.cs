// The Lobby scene: LobbyStartUp with its context, the spawn points "default" and "portal", and the portal
// six metres ahead of the default point.
using Bootstrap;
using Contexts;
using Features.Scene.Views;
using UnityEngine;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// The Lobby needs no views or spells; the portal is a 2 x 2 x 1 trigger centred 1 m up, so
        /// it spans heights 0 to 2.
        /// </summary>
        private static void Lobby()
        {
            var prefabs = PrefabRoot();
            var startUp = Obj("LobbyStartUp");
            var context = startUp.AddComponent<LobbyContext>();
            context.playerPrefab = PlayerPrefab(prefabs);
            context.cameraPrefab = CameraPrefab(prefabs);
            context.spawnPoints = SpawnPoints();
            context.worldSettingsSo = WorldSettings();
            context.transitionSettings = Transitions();
            context.audioContext = Audio();
            context.audioSettings = AudioSettings();
            Set(startUp.AddComponent<LobbyStartUp>(), "lobbyContext", context);

            var portal = Obj("Portal", null, new Vector3(0f, 1f, 6f), typeof(BoxCollider));
            var trigger = portal.GetComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(2f, 2f, 1f);
            portal.AddComponent<ScenePortal>();
        }

        internal static SpawnPointView[] SpawnPoints()
        {
            var home = Obj("SpawnDefault").AddComponent<SpawnPointView>();
            home.Id = "default";
            // The portal spawn is at x 3, beside the portal, whose trigger reaches only from x -1
            // to 1, so a player placed there starts outside it.
            var portal = Obj("SpawnPortal", null, new Vector3(3f, 0f, 6f)).AddComponent<SpawnPointView>();
            portal.Id = "portal";
            return new[] { home, portal };
        }
    }
}
