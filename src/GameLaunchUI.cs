/*
 * On start, hides the page's HealthyNoteLabel and HealthyTitleLabel children when the channel name
 * contains "english"; other channels leave the page as it is.
 */
using UnityEngine;

public class GameLaunchUI : MonoBehaviour
{
	public GameObject pageObject;
	public GameObject loadingContent;

	// Use this for initialization
	void Start ()
    {
        if (NetworkManager.GetChannelName().Contains("english"))
        {
            // Iterating a Transform visits only direct children, so deeper objects with these
            // names stay visible.
            foreach (Transform child in pageObject.transform)
            {
                if (child.gameObject.name == "HealthyNoteLabel" || child.gameObject.name == "HealthyTitleLabel")
                {
                    child.gameObject.SetActive(false); 
                }
            }
        }
	}

	// Update is called once per frame
	void Update ()
    {
	}
}
