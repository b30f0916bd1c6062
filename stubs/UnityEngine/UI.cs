// Stand-in for Unity's UI package (UnityEngine.UI): Graphic, Text and Image, written from their callers in src/.
namespace UnityEngine.UI
{
    /// <summary>Something the UI draws: only its colour.</summary>
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        /// <summary>
        /// Plain field with no clamping, unlike Unity's Image, whose fillAmount setter clamps to
        /// 0..1.
        /// </summary>
        public float fillAmount = 1f;
    }
}
