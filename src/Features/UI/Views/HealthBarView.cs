/*
 * Shows a normalized health value on an Image fill, either snapping to it or easing toward it each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI.Views
{
    public class HealthBarView : MonoBehaviour
    {
        [SerializeField] private Image fillImage;
        /// <summary>
        /// Fill units per second, so at 8 a full-to-empty change takes 0.125 s; zero or less turns
        /// off easing and SetHealth snaps instead.
        /// </summary>
        [SerializeField] private float smoothSpeed = 8f;

        private float _target = 1f;
        
        public void SetHealth(float normalized)
        {
            _target = Mathf.Clamp01(normalized);
            if (smoothSpeed <= 0) fillImage.fillAmount = _target;
        }
        
        private void Update()
        {
            if (smoothSpeed <= 0f) 
                return;

            fillImage.fillAmount = Mathf.MoveTowards(
                fillImage.fillAmount,
                _target,
                smoothSpeed * Time.unscaledDeltaTime
            );
        }
    }
}
