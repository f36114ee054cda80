using UnityEngine;

public class PauseButtonHandler : MonoBehaviour {
    public bool ShouldPause = true;
    private LevelManager levelManager;

	// Use this for initialization
	void Start () {
        // Needs a scene object named "LevelManager".
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private static bool PauseHit = false;
    /// <summary>
    /// ShouldPause lets one handler serve both pausing and resuming buttons.
    /// </summary>
    void OnClick()
    {
        PauseHit = true;
        levelManager.Pause(ShouldPause);
        AudioController.Play("Click");
    }
}
