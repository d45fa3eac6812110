// Stand-in for Unity's navigation (UnityEngine.AI): the scripts only hold a reference to an agent.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;
    }
}
