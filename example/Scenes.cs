// The scenes: what each scene the scripts load holds. A scene is the prefabs in Resources/Scenes/<name>/,
// placed under their own names, plus the references between them that a scene file would keep.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Scenes
    {
        public static readonly string[] Names = { "Menu", "Lobby", "Level 1" };

        public static void Register()
        {
            foreach (string name in Names) EngineHost.RegisterScene(name, () => Build(name));
        }

        // The prefabs in Resources/Scenes/Shared that each scene also holds.
        static string[] Shared(string scene) => scene == "Menu"
            ? new[] { "SaveData", "Network Manager", "Sound Profile Manager", "Options Menu" }
            : scene == "Lobby" ? new[] { "SaveData", "Sound Profile Manager", "Main Camera", "Event System" }
            : new[] { "SaveData", "Sound Profile Manager", "Main Camera", "Event System", "Options Menu" };

        static void Build(string scene)
        {
            foreach (string shared in Shared(scene)) EngineHost.Spawn(Resources.Load<GameObject>("Scenes/Shared/" + shared));
            foreach (GameObject prefab in Resources.LoadAll<GameObject>("Scenes/" + scene))
                EngineHost.Spawn(prefab);
            if (scene == "Menu")
            {
                GameObject.Find("Main Menu/Host Button").GetComponent<Button>().onClick
                    .AddPersistentCall(GameObject.Find("Network Manager").GetComponent<BelveliaMatchmaking>(), "HostLobby");
                GameObject.Find("Main Menu/Options Button").GetComponent<Button>().onClick
                    .AddPersistentCall(GameObject.Find("Options Menu").GetComponent<OptionsMenu>(), "OpenOptionsMenu");
            }
        }
    }
}
