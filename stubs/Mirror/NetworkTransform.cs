// Stand-in for Mirror networking: NetworkTransform, which keeps an object's position, rotation and scale the same on
// every copy. The side with authority over it (with clientAuthority its owning client, else the server) sends its
// transform when it has changed; the server sets what the owner sends and passes it on to the other clients, which
// set it as it comes (no smoothing).
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool clientAuthority;

        // The transform that every copy last sent or was sent.
        Vector3 sharedPosition, sharedScale;
        Quaternion sharedRotation;

        // Authority here: the owning client (the host's own client too), or the server while no client owns it.
        bool Sends => clientAuthority && hasAuthority || isServer && !(clientAuthority && connectionToClient != null);

        void LateUpdate()
        {
            if (!Sends) return;
            if (transform.position == sharedPosition && transform.rotation == sharedRotation && transform.localScale == sharedScale) return;
            sharedPosition = transform.position;
            sharedRotation = transform.rotation;
            sharedScale = transform.localScale;
            if (isServer) RpcSync(sharedPosition, sharedRotation, sharedScale);
            else CmdSync(sharedPosition, sharedRotation, sharedScale);
        }

        // Sets what another copy sent and remembers it as shared.
        void Share(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            sharedPosition = transform.position = position;
            sharedRotation = transform.rotation = rotation;
            sharedScale = transform.localScale = scale;
        }

        // No weaver runs over the stand-ins: these two hand themselves to the remote calls as woven methods do.
        [Command]
        void CmdSync(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            if (RemoteCalls.RemoteProcedureCalls.Intercept(this, MethodBase.GetCurrentMethod().MethodHandle, new object[] { position, rotation, scale })) return;
            if (!clientAuthority) return;
            Share(position, rotation, scale);
            RpcSync(position, rotation, scale);
        }

        [ClientRpc]
        void RpcSync(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            if (RemoteCalls.RemoteProcedureCalls.Intercept(this, MethodBase.GetCurrentMethod().MethodHandle, new object[] { position, rotation, scale })) return;
            if (isServer || Sends) return;
            Share(position, rotation, scale);
        }
    }
}
