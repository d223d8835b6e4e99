// Stand-in for the outline effect (the Outline component): keeps its mode, width and enabled flag; nothing is drawn.
using UnityEngine;

[DisallowMultipleComponent]
public class Outline : MonoBehaviour
{
    public enum Mode { OutlineAll, OutlineVisible }

    [SerializeField] Mode outlineMode;
    [SerializeField] float outlineWidth = 2f;

    public Mode OutlineMode { get => outlineMode; set => outlineMode = value; }
    public float OutlineWidth { get => outlineWidth; set => outlineWidth = value; }
}
