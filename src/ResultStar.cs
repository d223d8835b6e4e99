/*
 * Result-screen star that either hides its fill when unearned or fires the Fill animator trigger,
 * called by name through Invoke, when earned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultStar : MonoBehaviour
{

    public Image fillImage;

    public void SetFillImage(bool enabled)
    {
        fillImage.enabled = enabled;
    }

    public void PlayAnimation()
    {
        GetComponent<Animator>().SetTrigger("Fill");
    }
}
