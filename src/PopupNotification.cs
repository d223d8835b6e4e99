/*
 * Singleton popup that fades a message in over the given time while dropping it from y 400 to 340
 * with a bounce. When that finishes, it fades the message out over one second.
 */
using TMPro;
using UnityEngine;

public class PopupNotification : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static PopupNotification instance = null;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            canvasGroup = GetComponent<CanvasGroup>();
        }
        else
        {
            Destroy(this);
        }
    }
    #endregion

    public TextMeshProUGUI popupText;
    private CanvasGroup canvasGroup;
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowPopup(string text, float time)
    {
        // Cancels running tweens on the text and the canvas, so a new popup restarts its move from y 400
        // and its fade-in from 0.
        LeanTween.cancel(popupText.gameObject);
        LeanTween.cancel(canvasGroup.gameObject);

        canvasGroup.alpha = 0;
        popupText.text = text;
        popupText.rectTransform.localPosition = new Vector3(0, 400, 0);

        LeanTween.alphaCanvas(canvasGroup, 1, time);
        LeanTween.moveLocal(popupText.gameObject, new Vector3(0, 340, 0), time).setOnComplete(ClearPopup).setEaseOutBounce();
    }
    public void ClearPopup()
    {
        // The text is already at 340, so this move keeps it in place while the one-second fade-out
        // runs.
        LeanTween.moveLocal(popupText.gameObject, new Vector3(0, 340, 0), 1);
        LeanTween.alphaCanvas(canvasGroup, 0, 1);
    }
}
