/*
 * Scene component that gives the audio system its pooled AudioSources and its looping background
 * source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Contexts
{
    public class AudioContext : MonoBehaviour
    {
        public List<AudioSource> sources;
        public AudioSource backgroundSource;
    }
}
