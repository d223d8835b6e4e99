// Stand-in for Mirror networking: NetworkBehaviour, the base of networked scripts. Its state (isServer, isClient,
// isLocalPlayer, hasAuthority, netId, connections) is read from the object's NetworkIdentity, which also calls the
// virtual OnStart*/OnStop* callbacks when Mirror would.
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>() ?? GetComponentInParent<NetworkIdentity>();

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
        public virtual void OnStartAuthority() { }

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

    // Mirror's animator sync: a trigger set where it may be (on the server, or with clientAuthority on the owning
    // client) is set on that animator and reaches the other clients through a command and an RPC.
    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;
        public bool clientAuthority;

        public void SetTrigger(string triggerName)
        {
            if (clientAuthority ? !hasAuthority : !isServer)
            {
                Debug.LogWarning($"{name}: the trigger {triggerName} is set by the {(clientAuthority ? "owning client" : "server")} only");
                return;
            }
            animator.SetTrigger(triggerName);
            if (isServer) RpcTrigger(triggerName);
            else CmdTrigger(triggerName);
        }

        // No weaver runs over the stand-ins: these two hand themselves to the remote calls as woven methods do.
        [Command]
        void CmdTrigger(string triggerName)
        {
            if (RemoteCalls.RemoteProcedureCalls.Intercept(this, MethodBase.GetCurrentMethod().MethodHandle, new object[] { triggerName })) return;
            if (!hasAuthority) animator.SetTrigger(triggerName);
            RpcTrigger(triggerName);
        }

        [ClientRpc]
        void RpcTrigger(string triggerName)
        {
            if (RemoteCalls.RemoteProcedureCalls.Intercept(this, MethodBase.GetCurrentMethod().MethodHandle, new object[] { triggerName })) return;
            if (!isServer && !(clientAuthority && hasAuthority)) animator.SetTrigger(triggerName);
        }
    }
}
