// Stand-in for Unity's animation components (Animator, RuntimeAnimatorController): blank placeholders whose clip
// plays for a fixed time and shows nothing.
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
        public const float ClipSeconds = 1f;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = ClipSeconds };
        public void SetTrigger(string name) { }
        public void ForceStateNormalizedTime(float normalizedTime) { }
        public void StartPlayback() { }
        public void StopPlayback() { }
    }
}
