// Stand-in for Unity's animation components (Animator, RuntimeAnimatorController): blank placeholders with no clips.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        public float length;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
        public void SetTrigger(string name) { }
        public void ForceStateNormalizedTime(float normalizedTime) { }
        public void StartPlayback() { }
        public void StopPlayback() { }
    }
}
