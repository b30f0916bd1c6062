/*
 * Shows the tutorial UI: a movable text panel, a pulsing arrow aimed at one of a few screen
 * targets, and text that can be typed out over time. The panel and arrow start hidden. The pulse
 * and the typing run on unscaled time, so both keep going while a step has paused the game.
 */
using System.Collections;
using Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Tutorial.Views
{
    public class TutorialView : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TextMeshProUGUI textLabel;
        [SerializeField] private RectTransform arrow;

        [Header("Panel Anchors")]
        [SerializeField] private RectTransform anchorCenter;
        [SerializeField] private RectTransform anchorLeft;
        [SerializeField] private RectTransform anchorRight;

        [Header("Arrow Targets")]
        [SerializeField] private RectTransform silenceIconTarget;
        [SerializeField] private RectTransform wheelCenterTarget;
        [SerializeField] private RectTransform recipesPanelTarget;

        [SerializeField] private Vector2 arrowOffset = new(0f, 80f);

        [Header("Arrow Pulse")]
        [SerializeField] private float pulseAmount = 0.15f;
        [SerializeField] private float pulseSpeed = 4f;

        private Vector3 _arrowBaseScale;

        private Coroutine _typing;
        public bool IsTyping { get; private set; }

        private void Awake()
        {
            if (arrow) _arrowBaseScale = arrow.localScale;

            panel.SetActive(false);
            if (arrow) arrow.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (arrow && arrow.gameObject.activeSelf)
            {
                // The scale swings around the base by pulseAmount. With 0.15 it runs between 0.85
                // and 1.15 times the base scale.
                var scale = 1f + Mathf.Sin(Time.unscaledTime * pulseSpeed) * pulseAmount;
                arrow.localScale = _arrowBaseScale * scale;
            }
        }

        public void ShowText(string text, float speed)
        {
            // Any typing already running is stopped first, so two coroutines never write the label
            // at once.
            if (_typing != null) StopCoroutine(_typing);

            if (speed <= 0f)
            {
                textLabel.text = text;
                IsTyping = false;
                return;
            }

            _typing = StartCoroutine(TypeRoutine(text, speed));
        }

        public void SetArrow(TutorialArrowTarget target)
        {
            if (!arrow) return;

            var rect = TargetFor(target);
            // A target that is unassigned or unlisted hides the arrow.
            if (!rect)
            {
                arrow.gameObject.SetActive(false);
                return;
            }

            arrow.gameObject.SetActive(true);
            // With the default offset (0, 80), the arrow sits 80 units above the target.
            arrow.position = rect.position + (Vector3)arrowOffset;
        }

        public void SetPanel(TutorialPanelPreset preset)
        {
            // Left and Right pick their own anchors and any other preset uses the center anchor.
            // If the chosen anchor is unassigned, the panel stays where it is.
            var anchor = preset == TutorialPanelPreset.Left ? anchorLeft :
                         preset == TutorialPanelPreset.Right ? anchorRight : anchorCenter;

            if (anchor) panel.transform.position = anchor.position;
        }

        public void ShowPanel(bool show) => panel.SetActive(show);

        public void Hide()
        {
            panel.SetActive(false);
            if (arrow) arrow.gameObject.SetActive(false);
        }

        private RectTransform TargetFor(TutorialArrowTarget target) => target switch
        {
            TutorialArrowTarget.SilenceIcon => silenceIconTarget,
            TutorialArrowTarget.WheelCenter => wheelCenterTarget,
            TutorialArrowTarget.RecipesPanel => recipesPanelTarget,
            _ => null,
        };

        private IEnumerator TypeRoutine(string text, float speed)
        {
            IsTyping = true;
            // i runs up to text.Length inclusive, so the label grows from empty to the full text.
            // At speed 20, "Hi" takes three waits of 0.05 s of real time before IsTyping clears.
            for (var i = 0; i <= text.Length; i++)
            {
                textLabel.text = text[..i];
                yield return new WaitForSecondsRealtime(1f / speed);
            }
            IsTyping = false;
        }
    }
}
