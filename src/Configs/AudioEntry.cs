/*
 * A serializable audio config row that binds an AudioType to a clip, with volume, pitch, looping
 * and 3D distance and rolloff settings.
 */
using System;
using UnityEngine;

namespace Configs
{
    [Serializable]
    public struct AudioEntry
    {
        public AudioType type;
        public AudioClip clip;
    
        [Range(0f, 1f)] public float volume;
        [Range(-3f, 3f)] public float pitch;
        public bool isLoop;

        /// <summary>
        /// The Header below groups minDistance, maxDistance and rolloff in the inspector as 3D-only
        /// settings.
        /// </summary>
        public bool is3D;
        [Header("3D Only")]
        public float minDistance;
        public float maxDistance;
        public AudioRolloffMode rolloff;
    }
}
