/*
 * A Unity view for the letter wheel. It toggles its canvas, writes the letters and candidate words
 * into Text elements, tints the selected slot's image and recolors the matched prefix of a word
 * with rich-text color tags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Wheel.Views
{
    public class WheelView : MonoBehaviour
    {
        [SerializeField] private GameObject canvas;

        [Header("Letter Settings")]
        [SerializeField] private List<Text> letterTexts;
        [SerializeField] private List<Image> letterImages;
        [SerializeField] private Color enableLetterColor;
        [SerializeField] private Color disableWordColor;

        [Header("Word Settings")]
        [SerializeField] private List<Text> wordsTexts;
        [SerializeField] private Color matchedWordColor;
        [SerializeField] private Color normalWordColor;


        /// <summary>
        /// Plain copies of the words, kept because wordsTexts hold markup once ColorLetter has run.
        /// </summary>
        private readonly List<string> _rawWords = new();
        
        private static string Colored(string s, Color c)
        {
            // Builds a Unity rich-text color tag from the color's RGB hex, dropping alpha.
            return $"<color=#{ColorUtility.ToHtmlStringRGB(c)}>{s}</color>";
        }

        public void EnableCanvas()
        {
            canvas.SetActive(true);
        }
        
        public void DisableCanvas()
        {
            canvas.SetActive(false);
        }

        public void EnableLetter(int index)
        {
            letterImages[index].color = enableLetterColor;
        }

        public void DisableLetter(int index)
        {
            letterImages[index].color = disableWordColor;
        }

        public void SetLetter(HashSet<char> letters)
        {
            // The set must hold exactly one letter per Text, or this throws before anything is
            // written.
            if (letters.Count != letterTexts.Count) throw new System.Exception("Number of words does not match");

            var i = 0;
            foreach (var letter in letters)
            {
                letterTexts[i].text = letter.ToString();
                i++;
            }
        }

        public void SetWords(HashSet<string> words)
        {
            // Same count check as SetLetter; words are written in the set's enumeration order.
            if (words.Count != wordsTexts.Count) throw new System.Exception("Number of words does not match");

            _rawWords.Clear();
            var i = 0;
            
            foreach (var word in words)
            {
                _rawWords.Add(word);

                wordsTexts[i].text = word;
                i++;
            }
        }

        public void ColorLetter(int index, int matchedLetter)
        {
            var rawString = _rawWords[index];

            // Example: the word ABCDE with matchedLetter 1 splits into AB in the matched color and
            // CDE in the normal color.
            var matchedPart = rawString[..(matchedLetter + 1)];
            var normalPart = rawString[(matchedLetter + 1)..];

            wordsTexts[index].text = Colored(matchedPart, matchedWordColor) + Colored(normalPart, normalWordColor);
        }
    }
}
