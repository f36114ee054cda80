using UnityEngine;

public class MenuCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Half width is size * aspect, so it stays 1.3333333: 16:9 gives size 0.75, 4:3 gives 1.
        Camera.main.orthographicSize = 1.3333333f / Camera.main.aspect;
	}
	
}
