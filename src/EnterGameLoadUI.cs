using UnityEngine;

// The loading page shown between the login page and the game.
public class EnterGameLoadUI : MonoBehaviour
{
    public GameObject loadingPage;
    public UITexture backgroundTexture;
    static EnterGameLoadUI instance;

    public static EnterGameLoadUI Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }
}
