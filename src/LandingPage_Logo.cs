using UnityEngine;
using System.Collections;

public class LandingPage_Logo : MonoBehaviour {

public float delay = 0.1f;

	// Use this for initialization
	IEnumerator Start () {
		// The delay is set per instance, so several logos can pulse out of step.
		yield return new WaitForSeconds(delay);

		Hashtable pars;
		
		//Scale by
		pars = new Hashtable();
		pars.Add("delay", 0f);
		// ScaleBy multiplies the scale, so this pulses between 1 and 1.05 times the start size.
		pars.Add("amount", new Vector3(1.05f, 1.05f, 1.05f));
		pars.Add("time", 1f);
		pars.Add("easetype", iTween.EaseType.easeInOutCubic);
		pars.Add("looptype", iTween.LoopType.pingPong);
		iTween.ScaleBy(gameObject, pars);
		
	}
	
	// Update is called once per frame
	void Update () {

	}
}
