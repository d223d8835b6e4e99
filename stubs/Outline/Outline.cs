// Stand-in for the outline effect (the Outline component): keeps its mode, colour, width and enabled flag;
// nothing is drawn.
using UnityEngine;

[DisallowMultipleComponent]
public class Outline : MonoBehaviour
{
    public enum Mode { OutlineAll, OutlineVisible, OutlineHidden, OutlineAndSilhouette, SilhouetteOnly }

    [SerializeField] Mode outlineMode;
    [SerializeField] Color outlineColor = Color.white;
    [SerializeField] float outlineWidth = 2f;

    public Mode OutlineMode { get => outlineMode; set => outlineMode = value; }
    public Color OutlineColor { get => outlineColor; set => outlineColor = value; }
    public float OutlineWidth { get => outlineWidth; set => outlineWidth = value; }
}
