/*
 * Stand-in for the engine's Animator: nothing is played, so it stays in its first state, "Idle".
 */
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public bool IsName(string name) => name == "Idle";
    }

    public sealed class Animator : Behaviour
    {
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }
}
