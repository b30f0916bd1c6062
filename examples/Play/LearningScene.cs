// The Learning scene: LearningStartUp with what the Lobby has, the shared views, spells and charms, the
// tutorial's view and a short sequence that ends at the Lobby's "portal" spawn point.
using Bootstrap;
using Configs;
using Contexts;
using Features.Tutorial.Views;
using TMPro;
using UnityEngine;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the same player, camera, views and spells as the dungeon scene, plus the Lobby's
        /// spawn points and the tutorial's view and sequence; the context reaches LearningStartUp
        /// only after every field is set.
        /// </summary>
        private static void Learning()
        {
            var prefabs = PrefabRoot();
            var startUp = Obj("LearningStartUp");
            var context = startUp.AddComponent<LearningContext>();
            context.playerPrefab = PlayerPrefab(prefabs);
            context.cameraPrefab = CameraPrefab(prefabs);
            context.spawnPoints = SpawnPoints();
            context.wheelView = WheelView();
            context.silenceStatusView = SilenceStatusView();
            context.healthBarView = HealthBarView();
            context.tutorialView = TutorialView();
            context.tutorialSequence = TutorialSequence();
            context.spellParent = SpellParent();
            context.worldSettingsSo = WorldSettings();
            context.transitionSettings = Transitions();
            context.spellSettings = SpellSettings(prefabs);
            context.audioContext = Audio();
            context.audioSettings = AudioSettings();
            Set(startUp.AddComponent<LearningStartUp>(), "learningContext", context);
        }

        private static TutorialView TutorialView()
        {
            // Positions are screen pixels like the shared views; the anchors share a height of 300
            // and sit at x 400, 960 and 1500, the centre one on the panel's own start position.
            var view = Obj("Tutorial", null, default, typeof(RectTransform)).AddComponent<TutorialView>();
            // The cast to RectTransform relies on each object being created with that component.
            RectTransform Rect(string name, Vector3 position) => (RectTransform)Obj(name, view.transform, position, typeof(RectTransform)).transform;
            var panel = Rect("Panel", new Vector3(960f, 300f, 0f));
            Set(view, "panel", panel.gameObject);
            // The label is a child of the panel, not of the view, so it moves along with the
            // panel.
            Set(view, "textLabel", Obj("Label", panel, default, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(view, "arrow", Rect("Arrow", default));
            Set(view, "anchorCenter", Rect("AnchorCenter", new Vector3(960f, 300f, 0f)));
            Set(view, "anchorLeft", Rect("AnchorLeft", new Vector3(400f, 300f, 0f)));
            Set(view, "anchorRight", Rect("AnchorRight", new Vector3(1500f, 300f, 0f)));
            // The three arrow targets reuse the positions of the silence icons, the wheel centre
            // and the words list from Views, so the arrow points where those views are built.
            Set(view, "silenceIconTarget", Rect("SilenceIconTarget", SilenceIcons));
            Set(view, "wheelCenterTarget", Rect("WheelCenterTarget", WheelCentre));
            Set(view, "recipesPanelTarget", Rect("RecipesPanelTarget", WordsPanel));
            return view;
        }

        // 0 pauses while it types; 3 unlocks the wheel; 4 forks on the word; 7 ends the tutorial.
        private static TutorialSequenceSo TutorialSequence()
        {
            var sequence = ScriptableObject.CreateInstance<TutorialSequenceSo>();
            // The id must match a SpawnPointView id; "portal" is the second of the points that
            // SpawnPoints creates.
            sequence.completeSpawnId = "portal";
            sequence.steps = new[]
            {
                Step("Welcome, apprentice!", (TutorialCondition.TypingFinished, 1), pause: true),
                Step("Left click casts a spell.", (TutorialCondition.LeftClick, 2)),
                Step("Casting silences you a while.", (TutorialCondition.Timer, 3), arrow: TutorialArrowTarget.SilenceIcon, timer: 2f),
                Step("Right click opens the wheel.", (TutorialCondition.RightClick, 4), arrow: TutorialArrowTarget.WheelCenter, unlock: true),
                Step("Point, click: spell a word.", (TutorialCondition.WordCompleted, 5), (TutorialCondition.WordFailed, 6),
                    arrow: TutorialArrowTarget.RecipesPanel, panel: TutorialPanelPreset.Right),
                Step("Well spelt! Left click casts it.", (TutorialCondition.LeftClick, 7)),
                Step("No word left. Right click, try again.", (TutorialCondition.RightClick, 4), arrow: TutorialArrowTarget.SilenceIcon, panel: TutorialPanelPreset.Left),
                Step("Done. Back to the lobby!", (TutorialCondition.Timer, 8), timer: 1.5f)
            };
            return sequence;
        }

        /// <summary>
        /// The first transition is always kept and the second only when given, in that order; by
        /// default a step neither pauses nor unlocks the wheel, shows no arrow, centres the panel
        /// and has a zero timer.
        /// </summary>
        private static TutorialStep Step(string text, (TutorialCondition condition, int next) first, (TutorialCondition condition, int next)? second = null,
            bool pause = false, bool unlock = false, TutorialArrowTarget arrow = TutorialArrowTarget.None,
            TutorialPanelPreset panel = TutorialPanelPreset.Center, float timer = 0f)
        {
            var transitions = second is { } s ? new[] { first, s } : new[] { first };
            return new TutorialStep
            {
                text = text, pauseGame = pause, unlockWheel = unlock, arrow = arrow, panel = panel, timer = timer,
                transitions = System.Array.ConvertAll(transitions, t => new TutorialTransition { condition = t.condition, nextStep = t.next })
            };
        }
    }
}
