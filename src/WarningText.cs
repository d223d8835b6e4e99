/*
 * Singleton that shows a warning for a set time, lowering its alpha each frame, and empties the
 * text once that time runs out.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WarningText : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static WarningText instance = null;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }
    #endregion
    public TextMeshProUGUI Text;

    private float totalTime;
    private float time;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (time > 0)
        {
            Color c = Text.color;
            // Alpha is time*2/totalTime, so the text stays opaque for the first half and fades
            // over the second. With 4 seconds, 3 left gives 1.5 and 1 left gives 0.5.
            c.a = time * 2 / totalTime;
            Text.color = c;
            time -= Time.deltaTime;
            return;
        }
        Text.text = "";
    }

    public void ShowText(string text, float time = 1)
    {
        Text.text = text;
        this.totalTime = time;
        this.time = time;
    }
}
