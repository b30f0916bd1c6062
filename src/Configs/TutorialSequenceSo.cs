/*
 * Describes a tutorial as an array of steps. Each step has text shown at a typing speed, flags for
 * pausing and unlocking the wheel, arrow and panel presets, an optional timer, and a list of
 * transitions that jump to other step indices. Sequence-level fields give the scene and transition
 * used when the tutorial completes.
 */
using System;
using UnityEngine;

namespace Configs
{
  [CreateAssetMenu(fileName = "TutorialSequence", menuName = "Configs/TutorialSequence")]
  public class TutorialSequenceSo : ScriptableObject
  {
    public TutorialStep[] steps;
    public string completeSpawnId;

    [Header("Completion")] 
    public bool completeOnLastStep = true;
    public string completeSceneName = "Lobby";
    public TransitionType completeTransition = TransitionType.Fade;
  }

  [Serializable]
  public class TutorialStep
  {
    [TextArea] public string text;
    public float typeSpeed = 30f;
    public bool pauseGame;
    public bool unlockWheel;

    public TutorialArrowTarget arrow = TutorialArrowTarget.None;
    public TutorialPanelPreset panel = TutorialPanelPreset.Center;

    public float timer = 0f; // 0 — переходим только по транзишену

    // Набор возможных переходов; первый подошедший срабатывает
    public TutorialTransition[] transitions;

    public bool showPanel = true;
  }

  [Serializable]
  public class TutorialTransition
  {
    /// <summary>
    /// The condition decides whether this transition may fire, and nextStep is an index into the
    /// steps array.
    /// </summary>
    public TutorialCondition condition;
    public int nextStep; // индекс следующего шага (может быть назад)
  }
}
