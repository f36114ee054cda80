/*
 * Start launches an endless ping-pong tween that moves the head 0.005 units up and back down,
 * taking one second each way with sine easing.
 */
using UnityEngine;
using System.Collections;

public class OverviewScreen_FatKid : MonoBehaviour
{
	public Transform HeadTransform;
	
	// Use this for initialization
	void Start ()
	{
		GameObject target = HeadTransform.gameObject;
		Hashtable args = new Hashtable();
		args.Add("delay", 0.0f);
		args.Add("amount", new Vector3(0.0f, 0.005f, 0.0f));
		args.Add("time", 1.0f);
		args.Add("easetype", iTween.EaseType.easeOutSine);
		args.Add("looptype", iTween.LoopType.pingPong);
		
		iTween.MoveBy(target, args);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
