// Stand-in for the FizzySteamworks transport for Mirror (Mirror.FizzySteam): Steam is not running here, so the
// transport is inert (see Mirror.UnavailableTransport).
namespace Mirror.FizzySteam
{
    public class FizzySteamworks : UnavailableTransport
    {
        protected override string Unavailable => "Steam is not running";
    }
}
