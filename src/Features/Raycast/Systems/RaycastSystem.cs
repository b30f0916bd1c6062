/*
 * Lets the player press world-space buttons by looking at them. On a click frame, a ray from the
 * centre of each camera's view looks for a ButtonView, and the button's type picks an action.
 * Actions create request entities for other systems, quit the application, or animate a meme
 * object away and destroy it. All click events are consumed at the start of each update, whether
 * or not a button is hit.
 */
using System;
using Configs;
using Features.Camera.Components;
using Features.CameraAnimation.Requests;
using Features.Raycast.Data;
using Features.Raycast.Views;
using Features.Scene.Requests;
using PrimeTween;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Raycast.Systems
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class RaycastSystem : ISystem
    {
        public World World { get; set; }

        private Filter _cameraFilter;
        private Filter _clickFilter;

        private Stash<CameraComponent> _cameraStash;
        private Stash<Events.ClickEvent> _clickStash;
        private Stash<SceneTransitionRequest> _sceneStash;

        /// <summary>
        /// The mask is resolved once per instance, so only colliders on the Default layer within
        /// RayDistance units can be hit.
        /// </summary>
        private readonly int _targetLayerMask = LayerMask.GetMask("Default");
        private const float RayDistance = 100f; 
        
        private readonly WorldSettingsSo _worldSettings;

        public RaycastSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _cameraFilter       = World.Filter
                .With<CameraComponent>()
                .Build();

            _clickFilter        = World.Filter
                .With<Events.ClickEvent>()
                .Build();
            
            _cameraStash        = World.GetStash<CameraComponent>();
            _clickStash         = World.GetStash<Events.ClickEvent>();
            _sceneStash         = World.GetStash<SceneTransitionRequest>();
        }

        public void OnUpdate(float deltaTime)
        {
            bool clickProcessed = false;
            // Clearing every ClickEvent first means a click that misses is discarded rather than
            // kept for a later frame.
            foreach (var entity in _clickFilter)
            {
                _clickStash.Remove(entity);
                clickProcessed = true; 
            }

            foreach (var entity in _cameraFilter)
            {
                ref var cameraComponent = ref _cameraStash.Get(entity);
                var camera = cameraComponent.Camera;
                
                // Viewport (0.5, 0.5) is the screen centre, so the pointer position plays no part.
                // With several cameras, one click can trigger a button for each camera whose ray
                // hits one.
                if (camera && Physics.Raycast(camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)), out RaycastHit hit, RayDistance, _targetLayerMask))
                {
                    // GetComponentInParent also checks the collider's own object, so a collider on
                    // a child object still finds its parent's ButtonView.
                    ButtonView button = hit.collider.GetComponentInParent<ButtonView>();

                    if (button && clickProcessed)
                    {
                        ExecuteButtonAction(button);
                    }
                }
            }
        }

        private void ExecuteButtonAction(ButtonView button)
        {
            // Start, Continue and End only create an entity holding a request for other systems to
            // handle, and an unknown type throws.
            switch (button.buttonType)
            {
                case ButtonTypes.Start:
                    var startEntity = World.CreateEntity();
                    World.GetStash<StartingAnimationRequest>().Add(startEntity);
                    break;
                
                case ButtonTypes.Exit:
                    Debug.Log("[RaycastSystem] Нажата кнопка Exit!"); 
                    // Application.Quit has no effect inside the editor.
                    Application.Quit();
                    break;
                
                case ButtonTypes.Continue:
                    var continueEntity = World.CreateEntity();
                    ref var continueRequest = ref _sceneStash.Add(continueEntity);
                    // Continue goes to the dungeon scene with a circle wipe; End returns to the
                    // menu with a noise transition.
                    continueRequest.SceneName = _worldSettings.dungeonSceneName;
                    continueRequest.TransitionType = TransitionType.CircleWipe;
                    break;
                
                case ButtonTypes.End:
                    var transitionEntity = World.CreateEntity();
                    ref var transitionRequest = ref _sceneStash.Add(transitionEntity);
                    transitionRequest.SceneName = _worldSettings.menuSceneName;
                    transitionRequest.TransitionType = TransitionType.Noise;
                    break;
                
                case ButtonTypes.Meme:
                    Debug.Log("Попали в мем!");
                    AnimateAndDestroyMeme(button);
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(button.buttonType), button.buttonType, null);
            }
        }
        
        private void AnimateAndDestroyMeme(ButtonView button)
        {
            Transform targetTransform = button.transform;
            
            // The collider is turned off first, so the ray can no longer hit the object and a
            // second click during the 1.2 s animation cannot start it again.
            if (targetTransform.TryGetComponent(out Collider col)) col.enabled = false;
    
            Vector3 startPos = targetTransform.position;
            // The object rises 3 units and drifts up to 2 units on x and z. Each Euler axis also
            // gains one to two extra full turns.
            Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-2f, 2f), 3f, UnityEngine.Random.Range(-2f, 2f));
            Vector3 endPos = startPos + randomOffset;
            
            Vector3 startRotation = targetTransform.eulerAngles;
            Vector3 endRotation = startRotation + new Vector3(
                UnityEngine.Random.Range(360f, 720f),
                UnityEngine.Random.Range(360f, 720f),
                UnityEngine.Random.Range(360f, 720f)
            );

            float duration = 1.2f;

            // Group runs the move, spin and shrink together over the same duration. The InBack
            // ease makes the scale briefly grow before it shrinks to zero.
            Sequence
                .Create()
                .Group(Tween.Position(targetTransform, endPos, duration, Ease.OutQuad))
                .Group(Tween.EulerAngles(targetTransform, startRotation, endRotation, duration, Ease.Linear))
                .Group(Tween.Scale(targetTransform, Vector3.zero, duration, Ease.InBack))
                .OnComplete(() =>
                {
                    // Unity's null check also catches an object that was destroyed elsewhere
                    // before the sequence finished.
                    if (targetTransform != null)
                        UnityEngine.Object.Destroy(targetTransform.gameObject);
                });
        }

        public void Dispose() { }
    }
}
