/*
 * Holds a list of audio entries edited in the inspector. When asked for an audio type, it returns
 * the first entry with that type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Configs
{
    [CreateAssetMenu(fileName = "AudioSettings", menuName = "Configs/AudioSettings")]
    public class AudioSettingsSo : ScriptableObject
    {
        [SerializeField]
        
        private List<AudioEntry> entries = new List<AudioEntry>();


        /// <summary>
        /// Scans the list in order, so a later entry with the same type is never returned. If no
        /// entry matches, the result is default(AudioEntry).
        /// </summary>
        public AudioEntry Get(AudioType type)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].type == type)
                    return entries[i];
            }
            return default;
        }
    }
}
