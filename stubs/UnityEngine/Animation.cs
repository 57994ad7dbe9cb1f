// Stand-in for the Unity engine: Animator. Nothing is animated.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }
    }
}
