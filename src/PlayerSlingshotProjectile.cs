/*
 * Moves a projectile along x toward its target unit at a default of one unit per second, after any
 * start delay. Reaching or passing the target's x plays the impact animation, applies Damage for
 * the thrower and removes the projectile. A null target or used-up air time ends it with the
 * impact and no damage.
 */
using System.Collections;
using UnityEngine;

public class PlayerSlingshotProjectile : MonoBehaviour {

	//Things to set
	public float Speed = 1.0f;
	public float Damage = 100;
	public float MaxAirTime = 2;
	public GroundUnit_old target;
	public float Delay;

	public GroundUnit_old Thrower;
	/// <summary>
	/// Cleanup sets this first, so for the second before destruction Update does nothing and no
	/// further hit can occur.
	/// </summary>
	private bool IsDead = false;

	void Update () {

        if (IsDead)
        {
            return;
        }

		float t = Time.deltaTime;

		if( target != null)
		{

			if( Delay > 0)
			{
				Delay -= t;
			}
			else
			{
				if( MaxAirTime <= 0)
				{
					transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>().Play("impact");
					StartCoroutine( Cleanup() );
				}
				else
				{

					MaxAirTime -= t;

					bool killed = false;

					if( target.transform.position.x < transform.position.x )
					{
						transform.localScale = new Vector3(-1,1,1);
						// With Speed 1 and a 0.02 s frame, the step is 0.02. The crossing test
						// runs after the step so that an overshoot still hits.
						transform.position = new Vector3(transform.position.x - t * Speed, transform.position.y, transform.position.z);

						if( target.transform.position.x >= transform.position.x )
						{
							transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>().Play("impact");
							killed = target.TakeDamage(Thrower, Damage);

							StartCoroutine( Cleanup() );
						}
					}
					else
					{
						transform.localScale = new Vector3(1,1,1);
						transform.position = new Vector3(transform.position.x + t * Speed, transform.position.y, transform.position.z);

						if( target.transform.position.x <= transform.position.x )
						{
							transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>().Play("impact");
							killed = target.TakeDamage(Thrower, Damage);

							StartCoroutine( Cleanup() );
						}
					}

					// Detarget runs only when TakeDamage reported a kill.
					if( killed )
						Thrower.Detarget();
				}
			}
		}
		// The target is gone: play the impact and remove the projectile.
		else
		{
			transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>().Play("impact");
			StartCoroutine( Cleanup() );
		}
	}

	private IEnumerator Cleanup()
	{
		IsDead = true;
		yield return new WaitForSeconds(1);

		Destroy(gameObject);
	}
}
