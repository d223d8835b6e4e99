/*
 * On-screen marker that UISpawner creates for a target. UISpawner calls UpdateIndicator each frame,
 * which puts the marker on the target's screen point (plus a world offset), kept inside the screen
 * edges. SetFlicker blinks it faster as the given time runs out; DestroyIndicator removes it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TargetIndicator : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI label;
    public float screenMargin = 50;

    GameObject target;
    Camera targetCamera;
    Vector3 offset;

    public void InitializeIndicator(GameObject target, Camera targetCamera, Canvas canvas, Vector3 offset, Color color, Sprite sprite = null)
    {
        this.target = target;
        this.targetCamera = targetCamera;
        this.offset = offset;
        icon.color = color;
        if (sprite != null)
        {
            icon.sprite = sprite;
        }
        label.text = "";
    }

    public void InitializeIndicator(GameObject target, Camera targetCamera, Canvas canvas, Vector3 offset, Color color, string text)
    {
        InitializeIndicator(target, targetCamera, canvas, offset, color);
        SetText(color, text);
    }

    public void UpdateIndicator()
    {
        if (target == null || targetCamera == null)
        {
            return;
        }
        Vector3 screenPoint = targetCamera.WorldToScreenPoint(target.transform.position + offset);
        // A point behind the camera comes out mirrored, so it is mirrored back about the screen centre.
        if (screenPoint.z < 0)
        {
            screenPoint = new Vector3(Screen.width, Screen.height, 0) - screenPoint;
        }
        screenPoint.x = Mathf.Clamp(screenPoint.x, screenMargin, Screen.width - screenMargin);
        screenPoint.y = Mathf.Clamp(screenPoint.y, screenMargin, Screen.height - screenMargin);
        transform.position = new Vector3(screenPoint.x, screenPoint.y, 0);
    }

    public void SetFlicker(float timeLeft)
    {
        // Blinks once a second at 10 seconds left, up to 11 times a second at 0.
        bool visible = Mathf.Repeat(Time.time * (11 - timeLeft), 1) < 0.5f;
        icon.enabled = visible;
        label.enabled = visible;
    }

    public void SetText(Color color, string text)
    {
        label.color = color;
        label.text = text;
    }

    public void DestroyIndicator()
    {
        GetComponentInParent<UISpawner>().RemoveTargetIndicator(this);
    }
}
