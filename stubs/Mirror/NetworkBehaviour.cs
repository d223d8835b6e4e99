// Stand-in for Mirror networking: NetworkBehaviour, the base of networked scripts. Its state (isServer, isClient,
// isLocalPlayer, hasAuthority, netId, connections) is read from the object's NetworkIdentity, which also calls the
// virtual OnStart*/OnStop* callbacks when Mirror would.
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        bool reportedMissingIdentity;

        public NetworkIdentity netIdentity
        {
            get
            {
                NetworkIdentity identity = GetComponent<NetworkIdentity>();
                if (identity == null) identity = GetComponentInParent<NetworkIdentity>();
                if (identity == null && !reportedMissingIdentity)
                {
                    reportedMissingIdentity = true;
                    Debug.LogError($"There is no NetworkIdentity on {name}. Please add one.");
                }
                return identity;
            }
        }

        public bool isServer { get { NetworkIdentity i = netIdentity; return i != null && i.isServer; } }
        public bool isClient { get { NetworkIdentity i = netIdentity; return i != null && i.isClient; } }
        public bool isLocalPlayer { get { NetworkIdentity i = netIdentity; return i != null && i.isLocalPlayer; } }
        public bool hasAuthority { get { NetworkIdentity i = netIdentity; return i != null && i.hasAuthority; } }
        public uint netId { get { NetworkIdentity i = netIdentity; return i == null ? 0 : i.netId; } }
        public NetworkConnectionToClient connectionToClient { get { NetworkIdentity i = netIdentity; return i == null ? null : i.connectionToClient; } }
        public NetworkConnection connectionToServer { get { NetworkIdentity i = netIdentity; return i == null ? null : i.connectionToServer; } }
        public int ComponentIndex { get { NetworkIdentity i = netIdentity; return i == null ? -1 : System.Array.IndexOf(i.NetworkBehaviours, this); } }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }

        public struct NetworkBehaviourSyncVar
        {
            public uint netId;
            public int componentIndex;

            public NetworkBehaviourSyncVar(uint netId, int componentIndex)
            {
                this.netId = netId;
                this.componentIndex = componentIndex;
            }
        }
    }

    // Mirror's animator sync: sets the trigger on the animator (the local one is the only one in this process).
    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;

        public void SetTrigger(string triggerName)
        {
            if (animator == null) animator = GetComponent<Animator>();
            animator.SetTrigger(triggerName);
        }
    }
}
