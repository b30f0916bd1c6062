/*
 * Runs a scripted tutorial from a sequence of steps, each with an ordered list of transitions. The
 * first update enters step 0. Each later frame adds the frame time to the step timer and follows
 * the first transition whose condition holds, at most one per frame. Entering a step sets the time
 * scale, may unlock the wheel and updates the view, and an index outside the steps ends the
 * tutorial. Each frame it also keeps the players' wheel-lock tag in line with the unlock flag.
 */
using System;
using Configs;
using Features.Saves;
using Features.Scene.Requests;
using Features.Spells.Components;
using Features.Tutorial.Views;
using Features.Wheel.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Features.Tutorial.Systems
{
    public class TutorialSystem : ISystem, IInitializer, IDisposable
    {
        private Filter _sessionFilter;
        private Filter _spellRequestFilter;
        private Filter _playerFilter;

        private Stash<WordCompletedEvent> _completedStash;
        private Stash<WordFailedEvent> _failedStash;
        private Stash<SceneTransitionRequest> _sceneStash;
        private Stash<WheelLockTag> _wheelLockStash;
        private Stash<WheelSilenceComponent> _wheelSilenceStash;

        private readonly TutorialSequenceSo _sequence;
        private readonly TutorialView _view;

        /// <summary>
        /// A value of -1 means no step has been entered yet.
        /// </summary>
        private int _currentStep = -1;
        private float _stepTime;
        private bool _completed;
        private bool _wheelUnlocked;

        // Set when a word fails; the wheel silence is cleared on the following frame.
        private bool _pendingWheelReset;

        public World World { get; set; }

        public TutorialSystem(TutorialSequenceSo sequence, TutorialView view)
        {
            _sequence = sequence;
            _view = view;
        }

        public void OnAwake()
        {
            _sessionFilter = World.Filter.With<WheelSession>().Build();
            _spellRequestFilter = World.Filter
                .With<SpawnSpellComponent>()
                .With<SpawnSpellRequest>()
                .Build();
            _playerFilter = World.Filter.With<PlayerTag>().Build();

            _completedStash = World.GetStash<WordCompletedEvent>();
            _wheelLockStash = World.GetStash<WheelLockTag>();
            _wheelSilenceStash = World.GetStash<WheelSilenceComponent>();
            _failedStash = World.GetStash<WordFailedEvent>();
            _sceneStash = World.GetStash<SceneTransitionRequest>();
        }

        public void OnUpdate(float deltaTime)
        {
            // Once Complete has run the system does nothing more, including lock syncing.
            if (_completed) return;

            // This check comes before the failure check, so a failure seen this frame is acted on
            // only in the next frame.
            if (_pendingWheelReset)
            {
                _pendingWheelReset = false;

                foreach (var player in _playerFilter)
                {
                    if (_wheelSilenceStash.Has(player))
                        _wheelSilenceStash.Remove(player);
                }
            }

            if (AnySessionHas(_failedStash))
                _pendingWheelReset = true;

            SyncWheelLock();

            if (_currentStep < 0)
            {
                EnterStep(0);
                // Returning here means step 0's transitions are first checked on the next frame.
                return;
            }

            var step = _sequence.steps[_currentStep];
            _stepTime += deltaTime;

            // Transitions are tried in list order and the first one met wins. With LeftClick
            // listed before Timer, a click in the frame the timer expires follows the click
            // transition.
            foreach (var transition in step.transitions)
            {
                if (!ConditionMet(transition.condition, step)) continue;

                EnterStep(transition.nextStep);
                return;
            }
        }

        private void EnterStep(int index)
        {
            // Any out-of-range index, such as -1 or the step count, finishes the tutorial. With an
            // empty sequence this happens on the very first update.
            if (index < 0 || index >= _sequence.steps.Length)
            {
                Complete();
                return;
            }

            _currentStep = index;
            _stepTime = 0f;
            var step = _sequence.steps[index];

            // The time scale is set on every step entry, so a non-pausing step restores normal
            // speed after a pausing one.
            Time.timeScale = step.pauseGame ? 0f : 1f;

            // Unlocking does not lock back.
            if (step.unlockWheel) _wheelUnlocked = true;

            _view.SetPanel(step.panel);
            _view.ShowPanel(step.showPanel);
            _view.SetArrow(step.arrow);
            _view.ShowText(step.text, step.typeSpeed);
        }

        /// <summary>
        /// Click conditions count only presses made in the current frame and never hold without a
        /// mouse. Unlisted conditions are false.
        /// </summary>
        private bool ConditionMet(TutorialCondition condition, TutorialStep step) => condition switch
        {
            TutorialCondition.LeftClick => Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame,
            TutorialCondition.RightClick => Mouse.current != null && Mouse.current.rightButton.wasPressedThisFrame,
            TutorialCondition.TypingFinished => !_view.IsTyping,
            TutorialCondition.WordCompleted => AnySessionHas(_completedStash),
            TutorialCondition.WordFailed => AnySessionHas(_failedStash),
            TutorialCondition.SpellSpawned => HasAny(_spellRequestFilter),
            TutorialCondition.Timer => _stepTime >= step.timer,
            _ => false,
        };

        /// <summary>
        /// This runs every frame, so players that appear later also get the lock. After unlocking
        /// it removes the tag and never adds it again.
        /// </summary>
        private void SyncWheelLock()
        {
            foreach (var player in _playerFilter)
            {
                if (_wheelUnlocked)
                {
                    if (_wheelLockStash.Has(player))
                        _wheelLockStash.Remove(player);
                    continue;
                }

                if (!_wheelLockStash.Has(player))
                    _wheelLockStash.Add(player);
            }
        }

        private bool AnySessionHas<T>(Stash<T> stash) where T : struct, IComponent
        {
            foreach (var session in _sessionFilter)
            {
                if (stash.Has(session)) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the filter yields at least one entity, leaving the loop on the first
        /// one.
        /// </summary>
        private static bool HasAny(Filter filter)
        {
            foreach (var _ in filter)
                return true;

            return false;
        }

        private void Complete()
        {
            _completed = true;
            _view.Hide();
            Time.timeScale = 1f;

            // Without completeOnLastStep the tutorial only hides and unpauses. Nothing is saved
            // and no scene change is requested.
            if (!_sequence.completeOnLastStep) return;

            Saves.Saves.EnsureInitialized();
            Saves.Saves.Data.learningCompleted = true;
            Saves.Saves.Save();

            // The scene change is requested by a new entity carrying SceneTransitionRequest,
            // filled from the sequence's completion settings.
            var request = World.CreateEntity();
            ref var transition = ref _sceneStash.Add(request);
            transition.SceneName = _sequence.completeSceneName;
            transition.TransitionType = _sequence.completeTransition;
            transition.SpawnPointId = _sequence.completeSpawnId;
        }

        /// <summary>
        /// TimeScale is a global; leaving the scene mid-pause would leave the game frozen
        /// when the player returns.
        /// </summary>
        public void Dispose()
        {
            if (Time.timeScale == 0f)
                Time.timeScale = 1f;
        }
    }
}
