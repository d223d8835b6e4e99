// Stand-in for Mirror networking (namespace Mirror.RemoteCalls): the kinds of remote call. With a host the calls
// run directly, so only the namespace and this enum are needed.
namespace Mirror.RemoteCalls
{
    public enum RemoteCallType { Command, ClientRpc, TargetRpc }
}
