/*
 * Locks the cursor to the game view and hides it once, when the system wakes; updating and
 * disposing do nothing.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.CursorSystem
{
    public class CursorInitSystem : ISystem
    {
        public World World { get; set; }
        
        public void OnAwake()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void Dispose()
        {
        }
    }
}
