/*
 * Gives the landing-page hero an idle bob: head, sword and legs each move up and back forever with
 * iTween ping-pong loops of one second, the sword three times as far as the head.
 */
using UnityEngine;
using System.Collections;

public class LandingPage_Hero : MonoBehaviour {

public Transform Body;
public Transform Legs;
public Transform Sword;
public Transform Head;

	// Use this for initialization
	IEnumerator Start () {
		Hashtable pars;
		
		pars = new Hashtable();
		pars.Add("delay", 0f);
		pars.Add("amount", new Vector3(0.0f, 0.01f, 0.0f));
		pars.Add("time", 1.0f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.MoveBy(Head.gameObject, pars);

		pars = new Hashtable();
		pars.Add("delay", 0f);
		pars.Add("amount", new Vector3(0.0f, 0.03f, 0.0f));
		pars.Add("time", 1.0f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.MoveBy(Sword.gameObject, pars);
		
		// Starting the legs 0.1 s later keeps their bob out of step with head and sword.
		yield return new WaitForSeconds(0.1f);

		pars = new Hashtable();
		pars.Add("delay", 0f);
		pars.Add("amount", new Vector3(0.0f, 0.01f, 0.0f));
		pars.Add("time", 1.0f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.MoveBy(Legs.gameObject, pars);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
