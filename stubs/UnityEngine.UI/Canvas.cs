// Stand-in for Unity UI's Canvas and CanvasGroup (UnityEngine namespace): data holders; nothing is drawn or laid out.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        // Nothing is laid out ahead of time here (text is measured when its bounds are read), so there is nothing to flush.
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }
}
