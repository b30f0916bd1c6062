/*
 * Exposes a public OnClick method whose body is empty.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Utils
{
    public class TestButton : MonoBehaviour
    {
        public void OnClick()
        {
        }
    }
}
