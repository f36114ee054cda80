/*
 * Gives the landing-page sweetheart an idle sway by rocking head and both arms about z with
 * endless iTween ping-pong rotations.
 */
using UnityEngine;
using System.Collections;

public class LandingPage_Sweetheart : MonoBehaviour {

public Transform Body;
public Transform Head;
public Transform LeftArm;
public Transform RightArm;

	// Use this for initialization
	void Start () {
		Hashtable pars;
		
		pars = new Hashtable();
		pars.Add("delay", 0f);
		pars.Add("amount", new Vector3(0.0f, 0.0f, -0.01f));
		pars.Add("time", 1f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.RotateBy(Head.gameObject, pars);
		
		// Times of 1, 1.5 and 1.2 s and growing amounts make the three parts drift apart instead
		// of moving together.
		pars = new Hashtable();
		pars.Add("delay", 0f);
		pars.Add("amount", new Vector3(0.0f, 0.0f, -0.02f));
		pars.Add("time", 1.5f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.RotateBy(LeftArm.gameObject, pars);
		
		pars = new Hashtable();
		pars.Add("delay", 0f);
		pars.Add("amount", new Vector3(0.0f, 0.0f, -0.03f));
		pars.Add("time", 1.2f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.RotateBy(RightArm.gameObject, pars);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
