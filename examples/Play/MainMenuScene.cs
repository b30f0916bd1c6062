// The MainMenuEdited scene: MainMenuStartUp with its context, the view's target and three buttons that the
// crosshair reaches within WorldSettingsSo's yaw and pitch limits (Start ahead, Continue 30° and Exit 60° right).
using Bootstrap;
using Contexts;
using Features.Camera.Views;
using Features.Raycast.Data;
using Features.Raycast.Views;
using UnityEngine;

namespace Play
{
    public static partial class Scenes
    {
        private static void MainMenu()
        {
            var prefabs = PrefabRoot();
            var startUp = Obj("MainMenuStartUp");
            var context = startUp.AddComponent<MainMenuContext>();
            // The view target is at 1.5 m, the same height as the buttons, so Start lies level and
            // straight ahead of it.
            context.cameraTarget = Obj("ViewTarget", null, new Vector3(0f, 1.5f, 0f)).AddComponent<PlayerTargetView>();
            context.cameraPrefab = CameraPrefab(prefabs);
            context.worldSettingsSo = WorldSettings();
            context.transitionSettings = Transitions();
            context.audioContext = Audio();
            context.audioSettings = AudioSettings();
            Set(startUp.AddComponent<MainMenuStartUp>(), "mainMenuContext", context);

            Button(ButtonTypes.Start, 0f);
            Button(ButtonTypes.Continue, 30f);
            Button(ButtonTypes.Exit, 60f);
        }

        private static void Button(ButtonTypes type, float yaw)
        {
            // Each button is 10 m from (0, 1.5, 0), turned by yaw about the vertical axis; for 30°
            // that gives (5, 1.5, 8.66), since sin 30° is 0.5 and cos 30° is about 0.866.
            var position = new Vector3(0f, 1.5f, 0f) + Quaternion.Euler(0f, yaw, 0f) * Vector3.forward * 10f;
            // The object is named after the enum value, so Look lists Start, Continue and Exit.
            var button = Obj(type.ToString(), null, position, typeof(BoxCollider));
            button.GetComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 2f);
            button.AddComponent<ButtonView>().buttonType = type;
        }
    }
}
