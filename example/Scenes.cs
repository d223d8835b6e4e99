// The scenes: what each scene the scripts load holds, as prefabs from src/Resources, and the references
// between them that a scene file would keep.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Scenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene("Menu", () =>
            {
                EngineHost.Spawn("Scenes/Menu/SaveData");
                EngineHost.Spawn("Scenes/Menu/Console Pro Remote Server");
                GameObject manager = EngineHost.Spawn("Network Manager");
                EngineHost.Spawn("Sound Profile Manager");
                GameObject menu = EngineHost.Spawn("Scenes/Menu/Main Menu");
                menu.transform.Find("Host Button").GetComponent<Button>().onClick
                    .AddPersistentCall(manager.GetComponent<BelveliaMatchmaking>(), "HostLobby");
            });
        }
    }
}
