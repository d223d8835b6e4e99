// Stand-in for the Unity engine (UnityEngine.Rendering): how a renderer casts shadows, kept as data.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On = 1, ShadowsOnly = 3 }
}
