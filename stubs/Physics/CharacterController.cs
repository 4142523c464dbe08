/*
 * Stand-in for the engine's physics colliders: a CharacterController moves its transform by the
 * motion asked for, with no collision.
 */
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class CharacterController : Collider
    {
        public bool isGrounded => false;

        public CollisionFlags Move(Vector3 motion)
        {
            if (enabled)
            {
                transform.position += motion;
            }
            return CollisionFlags.None;
        }
    }
}
