/*
 * A lazily created singleton that loads City and World additively. It waits one frame, then sets
 * SceneMerged and raises Event_ScenesMergeFinish.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneManager : MonoBehaviour
{
    public static readonly string[] GameLevels = { "City", "World" };
    public static bool SceneMerged;

    public event Action Event_ScenesMergeFinish;

    private static SceneManager instance;

    public static SceneManager Instance
    {
        get
        {
            // AddComponent runs Awake at once, which stores the new component in instance before
            // it is returned.
            if (instance == null)
                new GameObject("SceneManager").AddComponent<SceneManager>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void LoadScenes()
    {
        foreach (string level in GameLevels)
            Application.LoadLevelAdditive(level);
        StartCoroutine(WaitForMerge());
    }

    // Additive loads land in the scene by the next frame.
    private IEnumerator WaitForMerge()
    {
        yield return null;
        // SceneMerged is static, so it stays true for the rest of the run.
        SceneMerged = true;
        if (Event_ScenesMergeFinish != null)
            Event_ScenesMergeFinish();
    }
}
