/*
 * A request to load a named scene with a chosen transition style and a spawn point id for the new
 * scene.
 */
using Configs;
using Scellecs.Morpeh;

namespace Features.Scene.Requests
{
    public struct SceneTransitionRequest : IComponent
    {
        public TransitionType TransitionType;
        public string SceneName;
        public string SpawnPointId;
    }
}
