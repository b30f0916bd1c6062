// Stand-in for the TextMeshPro package: TextMeshProUGUI, written from its callers in src/.
using UnityEngine;

namespace TMPro
{
    /// <summary>A UI text label: only the text and colour it shows.</summary>
    public class TextMeshProUGUI : MonoBehaviour
    {
        /// <summary>
        /// A plain field in this stub, unlike TextMeshPro, where setting text rebuilds the mesh.
        /// </summary>
        public string text;
        public Color color = Color.white;
    }
}
