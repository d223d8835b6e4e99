/*
 * Writes the application version, prefixed with "v0", into the sibling TextMeshPro label once at
 * startup.
 */
using UnityEngine;

[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class VersionUI : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        GetComponent<TMPro.TextMeshProUGUI>().text = "v0" + Application.version;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
