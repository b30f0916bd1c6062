using Scellecs.Morpeh;

namespace Features.CameraAnimation.Requests
{
    public struct StartingAnimationRequest : IComponent { }
}
