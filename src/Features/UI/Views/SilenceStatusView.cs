/*
 * Drives two status icons, one for silence and one for wheel silence. Each is an object shown
 * while its effect lasts, plus an Image whose fill shows the remaining fraction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI.Views
{
    public class SilenceStatusView : MonoBehaviour
    {
        [Header("Silence")]
        [SerializeField] private GameObject silenceIcon;
        [SerializeField] private Image silenceFill;

        [Header("Wheel Silence")]
        [SerializeField] private GameObject wheelSilenceIcon;
        [SerializeField] private Image wheelSilenceFill;

        /// <summary>
        /// Both icons start hidden and appear only on the first matching Set call.
        /// </summary>
        private void Awake()
        {
            silenceIcon.SetActive(false);
            wheelSilenceIcon.SetActive(false);
        }

        public void SetSilence(float normalizedTime)
        {
            // The activeSelf check skips reactivating an icon that is already shown, since Set is
            // called every frame.
            if (!silenceIcon.activeSelf)
                silenceIcon.SetActive(true);
            
            silenceFill.fillAmount = Mathf.Clamp01(normalizedTime);
        }

        public void HideSilence()
        {
            silenceIcon.SetActive(false);
        }

        public void SetWheelSilence(float normalizedTime)
        {
            if (!wheelSilenceIcon.activeSelf)
                wheelSilenceIcon.SetActive(true);
            
            wheelSilenceFill.fillAmount = Mathf.Clamp01(normalizedTime);
        }

        public void HideWheelSilence()
        {
            wheelSilenceIcon.SetActive(false);
        }
    }
}
