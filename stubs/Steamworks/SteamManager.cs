// Stand-in for the SteamManager component that comes with Steamworks.NET: Steam is not running here, so it is
// never initialized.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
