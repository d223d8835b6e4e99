/// <summary>
/// Transport choice that BelveliaMatchmaking.HostLobby switches on to pick a transport and start
/// hosting.
/// </summary>
public enum TransportType
{
    Local,
    EOS,
    Steam
}
