// Stand-in for the Epic Online Services transport for Mirror (EpicTransport): EOS is not available here, so the
// transport is inert (see Mirror.UnavailableTransport).
using Mirror;
using UnityEngine;

namespace EpicTransport
{
    public class EOSSDKComponent : MonoBehaviour { }

    public class EosTransport : UnavailableTransport
    {
        protected override string Unavailable => "Epic Online Services are not available here";
    }
}
