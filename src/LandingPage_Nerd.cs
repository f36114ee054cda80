/*
 * Gives the landing-page nerd an idle sway by rocking head and arms about z with endless iTween
 * ping-pong rotations.
 */
using UnityEngine;
using System.Collections;

public class LandingPage_Nerd : MonoBehaviour {

public Transform Body;
public Transform Head;
public Transform Arms;

	// Use this for initialization
	void Start () {
		Hashtable pars;
		
		pars = new Hashtable();
		// The head waits 0.5 s and uses 0.8 s swings against the arms' 1.5 s, so the two never
		// move in step.
		pars.Add("delay", 0.5f);
		pars.Add("amount", new Vector3(0.0f, 0.0f, -0.005f));
		pars.Add("time", 0.8f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.RotateBy(Head.gameObject, pars);
		
		pars = new Hashtable();
		pars.Add("delay", 0f);
		pars.Add("amount", new Vector3(0.0f, 0.0f, -0.02f));
		pars.Add("time", 1.5f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.RotateBy(Arms.gameObject, pars);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
