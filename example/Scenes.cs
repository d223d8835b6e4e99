// The scenes: what each scene the scripts load holds, mostly prefabs from src/Resources.
using UnityEngine;

namespace Example
{
    public static class Scenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene("Menu", () => { });
        }
    }
}
