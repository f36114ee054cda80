/*
 * Sends a projectile along the x axis toward a target unit once its delay has elapsed. On reaching
 * or crossing the target's x it plays the impact animation, deals Damage for the thrower and
 * schedules its own removal. A missing target or spent air time ends it with the impact and no
 * damage. The sprite uses x scale 1 when moving left and -1 when moving right.
 */
using System.Collections;
using UnityEngine;

public class EnemyGrenadierProjectile : MonoBehaviour {

	//Things to set
	public float Speed = 0.5f;
	public float Damage = 100;
	public float MaxAirTime = 2;
	public GroundUnit_old target;
	public float Delay;

	public GroundUnit_old Thrower;
	/// <summary>
	/// Becomes true in Cleanup; from then on Update returns at once, so damage is applied no more
	/// than once.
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

					// Air time only counts down after the delay is over. When it reaches zero, the
					// next frame ends the flight without a hit.
					MaxAirTime -= t;

					bool killed = false;

					if( target.transform.position.x < transform.position.x )
					{
						transform.localScale = new Vector3(1,1,1);
						// The check below runs after the move, so a frame step of t × Speed that
						// carries the projectile past the target still counts as a hit.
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
						transform.localScale = new Vector3(-1,1,1);
						transform.position = new Vector3(transform.position.x + t * Speed, transform.position.y, transform.position.z);

						if( target.transform.position.x <= transform.position.x )
						{
							transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>().Play("impact");
							killed = target.TakeDamage(Thrower, Damage);

							StartCoroutine( Cleanup() );
						}
					}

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
