// Stand-in for the Unity engine (UnityEngine.Rendering): how a renderer casts shadows, kept as data.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
