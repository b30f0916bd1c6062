/*
 * Request components that ask for a sound by AudioType, either without a position or at a world
 * position, each with its own volume and pitch.
 */
using Configs;
using Scellecs.Morpeh;
using UnityEngine;
using AudioType = Configs.AudioType;

namespace Features.Audio.Requests
{
    public struct Play2DAudioRequest : IComponent
    {
        public AudioType Type;
        public float Volume;
        public float Pitch;
    }

    public struct Play3DAudioRequest : IComponent
    {
        public Vector3 Position;
        public AudioType Type;
        public float Volume;
        public float Pitch;
    }
}
