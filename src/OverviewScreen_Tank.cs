/*
 * Moves the object back and forth along world x between -10 and 10 at a fixed 0.25 units per
 * second, flipping its x scale at each turn; its scale signs are the reverse of the patrol unit's.
 */
using UnityEngine;

public class OverviewScreen_Tank : MonoBehaviour
{
	private float direction = -1;
	private float speed	= 0.25f;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(direction == -1 )
		{
			transform.localScale = new Vector3(0.5f, 0.5f, 1);
			transform.position += new Vector3( -speed * Time.deltaTime, 0, 0);
			if( transform.position.x < -10f ) { direction *= -1; }	
		}
		else
		{
			transform.localScale = new Vector3(-0.5f, 0.5f, 1);
			transform.position += new Vector3( speed * Time.deltaTime, 0, 0);
			if( transform.position.x > 10f ) { direction *= -1; }	
		}
	}
}
