/*
 * Flies a projectile along the x axis toward a target unit after an optional start delay. When it
 * reaches or passes the target's x, it plays the impact animation, calls TakeDamage on behalf of
 * the thrower and removes itself. If the target is null, or the air time runs out first, it plays
 * the impact and is removed without dealing damage.
 */
using System.Collections;
using UnityEngine;

public class AllyGunnerProjectile : MonoBehaviour {

	//Things to set
	public float Speed = 0.5f;
	public float Damage = 100;
	public float MaxAirTime = 2;
	public GroundUnit_old target;
	public float Delay;

	public GroundUnit_old Thrower;
	/// <summary>
	/// Set by Cleanup so the early return in Update stops the projectile acting again during the
	/// one-second wait before it is destroyed.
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
						// Moves Speed units per second, e.g. 0.5 × 0.02 s = 0.01 per frame. The
						// hit test runs after the step, so it also catches a target that the step
						// jumped past.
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
