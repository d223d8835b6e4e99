/*
 * Slides the tab selector to a local position over 0.1 seconds, cancelling any tween already
 * running on it.
 */
using UnityEngine;

public class CraftingTabs : MonoBehaviour
{
    public Transform selector;
    public void ChangeTab(Vector3 newPosition)
    {

        LeanTween.cancel(selector.gameObject);
        LeanTween.moveLocal(selector.gameObject, newPosition, 0.1f);
    }
}
