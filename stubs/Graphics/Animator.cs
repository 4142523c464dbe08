/*
 * Stand-in for the engine's Animator: it only remembers the state last played ("Idle" at first).
 */
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        // The state's own name, or its path under the base layer.
        public bool IsName(string name) => name == state || name == "Base Layer." + state;
    }

    public sealed class Animator : Behaviour
    {
        private string state = "Idle";

        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }
}
