/*
 * Lets a Unity object carry a Morpeh Entity reference and a faction value.
 */
using UnityEngine;
using Scellecs.Morpeh;

namespace Utils
{
    public class EntityLink : MonoBehaviour
    {
        public Entity Entity;
        public EntityFaction Faction;
    }
}
