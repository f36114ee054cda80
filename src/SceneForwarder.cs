/*
 * Acts as a short transit step between scenes: it waits a frame, unloads unused assets, waits 0.1
 * seconds, then loads the scene named in NewLevel.
 */
using UnityEngine;
using System.Collections;

public class SceneForwarder : MonoBehaviour
{
    /// <summary>
    /// SceneLoader sets this just before it loads the "Empty" scene.
    /// </summary>
    public static string NewLevel = string.Empty;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(_Load());
    }

    IEnumerator _Load()
    {
        yield return 0;
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(0.1f);
        Application.LoadLevel(NewLevel);
    }
}
