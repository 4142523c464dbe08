/*
 * Stand-in for the engine's physics colliders: a CharacterController moves its transform by the
 * motion asked for, with no collision.
 */
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class CharacterController : Collider
    {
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
