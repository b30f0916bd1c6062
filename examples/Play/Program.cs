// The host: plays Unity's part. It registers a builder for each scene, loads the first scene and runs
// frames with the input commands read from standard input, printing the game's log and, on `look`, the scene.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scene = "MainMenuEdited";
            var data = Path.Combine(Directory.GetCurrentDirectory(), "playdata");
            for (var i = 0; i < args.Length; i++)
            {
                // A flag takes the next argument as its value, and any other word becomes the
                // scene name, the last one winning; the seed is set before the scene loads.
                if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
                else if (args[i] == "--data") data = args[++i];
                else scene = args[i];
            }

            Directory.CreateDirectory(data);
            Application.persistentDataPath = data;
            // Builders are registered before the first load, and one frame runs before any command
            // is read.
            Scenes.Register();
            SceneManager.LoadScene(scene);
            EngineLoop.Frame();

            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Text after '#' is dropped and runs of spaces collapse, so "hold  w  # walk"
                // becomes hold, w and is echoed as "> hold w".
                var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Console.WriteLine($"> {string.Join(' ', words)}");
                switch (words[0])
                {
                    case "wait":
                        // Runs n frames and stops early if the game quits; a count of zero or less
                        // runs none.
                        for (var n = int.Parse(words[1]); n > 0 && !EngineLoop.QuitRequested; n--) EngineLoop.Frame();
                        break;
                    case "hold":
                    case "release":
                        // No frame runs here, so the change waits for a later wait or click.
                        Button(words[1]).SetPressed(words[0] == "hold");
                        break;
                    case "click":
                        // The press lasts exactly one frame; the release is set after it, but no
                        // frame runs for it here.
                        Button(words[1]).SetPressed(true);
                        EngineLoop.Frame();
                        Button(words[1]).SetPressed(false);
                        break;
                    case "mouse":
                        // Numbers are parsed with the invariant culture, so 0.5 reads the same
                        // under any locale; the movement adds up until a frame takes it.
                        Mouse.current.MoveBy(new Vector2(Number(words[1]), Number(words[2])));
                        break;
                    case "look":
                        Console.Write(Look());
                        break;
                    default:
                        Console.WriteLine($"unknown command: {words[0]}");
                        break;
                }
            }

            if (EngineLoop.QuitRequested) Console.WriteLine("[Host] the game quit");
            return 0;
        }

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        /// <summary>
        /// "left" and "right" name mouse buttons; any other word is looked up as a key, and an
        /// unknown name gives null.
        /// </summary>
        public static ButtonControl Button(string name) => name switch
        {
            "left" => Mouse.current.leftButton,
            "right" => Mouse.current.rightButton,
            _ => Keyboard.current.FindKey(name)
        };

        // Every active object of the scene, indented, with its pose and what its views show.
        public static string Look()
        {
            var text = new StringBuilder($"scene {SceneManager.GetActiveScene().name}\n");
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Describe(root.transform, 0, text);
            return text.ToString();
        }

        private static void Describe(Transform t, int depth, StringBuilder text)
        {
            // An inactive object is left out together with all its children, since they are never
            // visited.
            if (!t.gameObject.activeSelf) return;
            text.Append(' ', depth * 2).Append(t.name).Append(' ').Append(t.position);
            // The rotation is printed only when it differs from identity; fill amounts get two
            // decimals.
            if (t.rotation != Quaternion.identity) text.Append(" rot ").Append(t.eulerAngles);
            foreach (var c in t.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text label: text.Append($" text \"{label.text}\""); break;
                    case TextMeshProUGUI label: text.Append($" text \"{label.text}\""); break;
                    case Image image: text.Append($" fill {image.fillAmount:0.00} colour {image.color}"); break;
                    case SpriteRenderer sprite: text.Append($" sprite {sprite.sprite?.name}"); break;
                }
            }
            text.Append('\n');
            // Children follow in index order, each level indented two more spaces.
            foreach (var child in Enumerable.Range(0, t.childCount).Select(t.GetChild)) Describe(child, depth + 1, text);
        }
    }
}
