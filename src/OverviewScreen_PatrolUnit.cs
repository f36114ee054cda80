/*
 * Walks the object left and right between world x -1.6 and 1.6 at speed units per second,
 * mirroring it through the sign of its x scale. It also snaps its local y to one of three step
 * heights, chosen by its local x.
 */
using UnityEngine;

public class OverviewScreen_PatrolUnit : MonoBehaviour
{
	public float Step0_Y;
	public float Step1_X;
	public float Step1_Y;
	public float Step2_X;
	public float Step2_Y;
	
	private float direction = -1;
	public float speed	= 0.25f;
		
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(direction == -1 )
		{
			transform.localScale = new Vector3(-0.5f, 0.5f, 1);
			transform.position += new Vector3( -speed * Time.deltaTime, 0, 0);
			if( transform.position.x < -1.6f ) { direction *= -1; }	
		}
		else
		{
			transform.localScale = new Vector3(0.5f, 0.5f, 1);
			transform.position += new Vector3( speed * Time.deltaTime, 0, 0);
			if( transform.position.x > 1.6f ) { direction *= -1; }	
		}
		
		// Thresholds are checked from the highest down, which relies on Step2_X being above
		// Step1_X. With Step1_X 0 and Step2_X 1, a local x of 1.2 takes Step2_Y, 0.5 takes Step1_Y
		// and -0.3 takes Step0_Y.
		if(this.transform.localPosition.x > this.Step2_X)
		{
			this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.Step2_Y, this.transform.localPosition.z);
		}
		else if(this.transform.localPosition.x > this.Step1_X)
		{
			this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.Step1_Y, this.transform.localPosition.z);
		}
		else
		{
			this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.Step0_Y, this.transform.localPosition.z);
		}
	}
}
