/*
 * Lets a scene be played directly by spawning a network manager when auto hosting is on and none
 * exists yet. The manager is set to host over LAN with the current scene as its online scene.
 * Otherwise this object removes itself.
 */
using Mirror.RemoteCalls;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoHosting : MonoBehaviour
{
    public bool AutoHost;
    public GameObject NetworkManagerPrefab;
    void Awake()
    {
        if (AutoHost && FindObjectOfType<GameNetworkManager>() == null)
        {
            GameNetworkManager networkManager = Instantiate(NetworkManagerPrefab, transform).GetComponent<GameNetworkManager>();
            networkManager.GetComponent<BelveliaMatchmaking>().transport = TransportType.Local; // Default to LAN on auto host
            networkManager.InGame = true;
            networkManager.onlineScene = SceneManager.GetActiveScene().name;
            networkManager.AutoHostInEditor = true;
        }
        else
        {
            // Runs when AutoHost is off and also when a manager already exists, so coming back to
            // this scene never creates a second one.
            DestroyImmediate(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
