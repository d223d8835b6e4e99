// Stand-in for the Unity engine (UnityEngine.AI.NavMeshAgent): walks its object in a straight line toward its
// destination at its speed each frame, turning to face the way it goes, and stops at the stopping distance.
// A MonoBehaviour here so the frame loop runs its Update.
namespace UnityEngine.AI
{
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;

        Vector3 target, currentVelocity;
        bool hasTarget;

        public Vector3 destination
        {
            get => hasTarget ? target : transform.position;
            set { target = value; hasTarget = true; }
        }

        public Vector3 velocity => currentVelocity;

        void Update()
        {
            currentVelocity = Vector3.zero;
            if (!hasTarget || Time.deltaTime <= 0f) return;
            Vector3 from = transform.position, to = target - from;
            float left = to.magnitude - stoppingDistance;
            if (left <= 0f) return;
            transform.position = Vector3.MoveTowards(from, target, Mathf.Min(speed * Time.deltaTime, left));
            currentVelocity = (transform.position - from) / Time.deltaTime;
            Vector3 flat = new Vector3(to.x, 0f, to.z);
            if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }

        void OnDisable()
        {
            hasTarget = false;
            currentVelocity = Vector3.zero;
        }
    }
}
