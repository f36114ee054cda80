/*
 * Plays a story sequence and then moves on to the next scene. Start dismisses the SceneLoader if
 * there is one and starts a coroutine. The coroutine plays music, waits a second, and shows each
 * panel in turn, waiting for the time Show returns. It hides every panel except the last, waiting
 * for the time Hide returns, and then asks the loader to load PostScene.
 */
using UnityEngine;
using System.Collections;

public class StoryManager : MonoBehaviour 
{
    /// <summary>
    /// This field is static, so it is shared by every instance and read only when the sequence
    /// ends.
    /// </summary>
    public static string PostScene = "LevelScene";

    public StoryPanel[] Panels;

    private SceneLoader sceneLoader;
	// Use this for initialization
	void Start () 
    {
        GameObject loaderObj = GameObject.Find("SceneLoader");
        if (loaderObj != null)
        {
            sceneLoader = loaderObj.GetComponent<SceneLoader>();
        }

        if (sceneLoader != null)
        {
            sceneLoader.Dismiss();
        }

        StartCoroutine(_Initialize());
	}

    private IEnumerator _Initialize()
    {
        AudioController.PlayMusic("MenuTheme");

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < Panels.Length; i++)
        {
            StoryPanel panel = Panels[i];

            yield return new WaitForSeconds(panel.Show());

            // The last panel is never hidden and stays on screen until the scene changes.
            if (i < Panels.Length - 1)
            {
                yield return new WaitForSeconds(panel.Hide());
            }
        }

        if (sceneLoader != null)
        {
            sceneLoader.LoadScene(PostScene);
        }
    }
}
