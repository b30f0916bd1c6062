/*
 * Turns accumulated mouse movement into a selected wheel slot, with a dead zone in the centre and
 * five equal 72° sectors around it.
 */
using Features.Wheel.Components;
using Scellecs.Morpeh;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Features.Wheel.Systems
{
    public class MouseDirectionSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<WheelSession> _wheelSessionStash;
        
        private const float MAX_RADIUS = 100;
        private const float MIN_RADIUS = 25;
        
        public void OnAwake()
        {
            _filter = World.Filter
                .With<WheelSession>()
                .Build();
            
            _wheelSessionStash = World.GetStash<WheelSession>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var session = ref _wheelSessionStash.Get(entity);
                
                var mouseDelta = Mouse.current.delta.ReadValue();
                // Deltas accumulate, so the cursor is a virtual point that follows the mouse
                // rather than a position on screen.
                session.CursorDelta += mouseDelta;
                
                if (session.CursorDelta.sqrMagnitude < MIN_RADIUS*MIN_RADIUS)
                {
                    session.SelectedSlotIndex =  -1;
                    continue;
                }
                
                if (session.CursorDelta.sqrMagnitude > MAX_RADIUS*MAX_RADIUS)
                {
                    // Clamping to MAX_RADIUS keeps the point near the rim, so reversing direction
                    // needs little movement to reach another slot.
                    session.CursorDelta = session.CursorDelta.normalized * MAX_RADIUS;
                }

                var angle = Mathf.Atan2(session.CursorDelta.x, session.CursorDelta.y) * Mathf.Rad2Deg;
                if (angle < 0) 
                    angle += 360f;

                // Atan2(x, y) measures clockwise from straight up. Example: 90° gives 1.25, which
                // is slot 1; 350° gives 4.86, which rounds to 5 and wraps to slot 0 through % 5.
                session.SelectedSlotIndex = Mathf.RoundToInt(angle / 72f) % 5;
            }
        }

        public void Dispose()
        {
        }
    }
}
