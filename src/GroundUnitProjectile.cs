/*
 * Flies a projectile from a GroundUnit shooter toward one assigned target transform, which may
 * carry a GroundUnit, Castle or Tower, and damages only that target. Initialize places it and
 * caches the target's components. Update then waits out Delay, flies forward and down toward the
 * target's height, and ends the shot through Cleanup when air time runs out or the target dies.
 * Contacts are resolved in a coroutine that waits until Delay is over. Cleanup sets IsDead, which
 * freezes Update while the impact clip plays for a second before the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class GroundUnitProjectile : MonoBehaviour {
	public float Speed = 0.5f;
	public float VerticalSpeed = 0.1f;
	public float Damage = 100f;
	public float MaxAirTime = 2f;
	public float Debuff;
	
	public float SplashFactor;
	public float SplashRange;
	
	public Team Team;
	public Transform target;
	public float Delay = 0f;
	public string SoundClipID;
	public GroundUnit GroundUnit;
	public Vector3 StartPositionOffset;
	
	/// <summary>
	/// Initialize fills all three from the same target, so whichever component the target carries
	/// is non-null. Update reads them to notice the target's death.
	/// </summary>
	protected GroundUnit guTarget;
	protected Castle caTarget;
	protected Tower toTarget;
	
	protected tk2dAnimatedSprite sprite;
	protected bool IsDead = false;
	
	private void Start () {
		sprite = transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>();
	}
	
	/// <summary>
	/// Reads GroundUnit, Team, StartPositionOffset and target, so those must be set first. For
	/// example, offset x 0.2 on a shooter at x 3 gives x 3.2 for Friend and 2.8 for any other team.
	/// </summary>
	public void Initialize () {
		if(Team == Team.Friend) {
			transform.position = GroundUnit.transform.position + StartPositionOffset;
		}
		else {
			transform.position = GroundUnit.transform.position + new Vector3(-StartPositionOffset.x, StartPositionOffset.y, StartPositionOffset.z);
		}
		// z becomes 0.0001 below the smaller of the target's and the shooter's z. For example,
		// target -1.5 and shooter -1.2 give -1.5001.
		if(target != null) {
			if(target.position.z < GroundUnit.transform.position.z) {
				transform.position = new Vector3(transform.position.x, transform.position.y, target.position.z - 0.0001f);
			}
			else {
				transform.position = new Vector3(transform.position.x, transform.position.y, GroundUnit.transform.position.z - 0.0001f);
			}
			guTarget = target.GetComponent<GroundUnit>();
			caTarget = target.GetComponent<Castle>();
			toTarget = target.GetComponent<Tower>();
		}
	}
	
    public virtual void Update()
    {
		if(LevelManager.IsPaused) {
			return;
		}
		if(IsDead) {
			return;
		}
		
		// target is dead
		if(guTarget != null && guTarget.Health <= 0f) {
			// Only the first matching check runs per frame. Clearing target sends this same frame
			// into the no-target branch, which starts Cleanup.
			target = null;
			guTarget = null;
		}
		else if(caTarget != null && caTarget.Health <= 0f) {
			target = null;
			caTarget = null;
		}
		else if(toTarget != null && toTarget.Health <= 0f) {
			target = null;
			toTarget = null;
		}
		
		
		if(target != null) {
			// The projectile stays still during Delay. Its sound plays once, on the frame Delay
			// crosses zero, unless SoundClipID is empty.
			if(Delay > 0f) {
				Delay -= Time.deltaTime;
				if(Delay <= 0f) {
					if(SoundClipID != string.Empty) {
						AudioController.Play(SoundClipID, 1f);
					}
				}
			}
			else if(MaxAirTime <= 0f) {
				StartCoroutine(Cleanup());
			}
			else {
				// x moves Speed*deltaTime per frame, signed by team. At Speed 0.5 and 60 fps that
				// is about 0.0083 per frame. y drops by VerticalSpeed until it is no longer above
				// the target's y, then the flight stays level.
				MaxAirTime -= Time.deltaTime;
				float forwardMod = 1f;
				if(Team == Team.Friend) {
					forwardMod = 1f;
					transform.localScale = new Vector3(1f, 1f, 1f);
				}
				else {
					forwardMod = -1f;
					transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				if(transform.position.y > target.position.y) {
					transform.position = new Vector3(transform.position.x + Time.deltaTime * Speed * forwardMod, transform.position.y - Time.deltaTime * VerticalSpeed, transform.position.z);
				}
				else {
					transform.position = new Vector3(transform.position.x + Time.deltaTime * Speed * forwardMod, transform.position.y, transform.position.z);
				}
			}
		}
		// no target, die now
		else {
			StartCoroutine(Cleanup());
		}
    }
	
	public virtual void OnTriggerEnter(Collider other) {
		// Running the contact as a coroutine lets a touch made during Delay be resolved after
		// Delay ends.
		StartCoroutine(_OnTriggerEnter(other));
	}
	
	private IEnumerator _OnTriggerEnter(Collider other) {
		// wait for delay
		while(Delay > 0f) {
			// Delay only shrinks in Update, which returns early while paused, so this poll keeps
			// waiting through a pause.
			yield return new WaitForSeconds(0.1f);
		}
		
		if(other == null) {
			yield break;
		}
		// Colliders other than the target are ignored. Component types are tried in the order
		// GroundUnit, Castle, Tower, and the first one found takes the hit.
		if(other.transform == target) {
			GroundUnit gu = other.transform.GetComponent<GroundUnit>();
			if(gu != null) {
				float groundUnitHealth = gu.TakeDamage(GroundUnit, Damage, SplashFactor, SplashRange);
				gu.TakeDebuff(GroundUnit, Debuff, SplashFactor, SplashRange);
				if(groundUnitHealth <= 0f) {
					GroundUnit.ProjectileTarget = null;
				}
				StartCoroutine(Cleanup());
				
				AudioController.Play("Splash", 1f);
				yield break;
			}
			Castle c = other.transform.GetComponent<Castle>();
			if(c != null) {
				float castleHealth = c.TakeDamage(GroundUnit, Damage);
				if(castleHealth < 0f) {
					GroundUnit.ProjectileTarget = null;
				}
				StartCoroutine(Cleanup());
				AudioController.Play("Splash", 1f);
				yield break;
			}
			Tower t = other.transform.GetComponent<Tower>();
			if(t != null) {
				float towerHealth = t.TakeDamage(GroundUnit, Damage);
				if(towerHealth < 0f) {
					GroundUnit.ProjectileTarget = null;
				}
				StartCoroutine(Cleanup());
				AudioController.Play("Splash", 1f);
				yield break;
			}
		}
	}
	
	public virtual IEnumerator Cleanup() {
		// References are cleared and IsDead is set before the one-second wait, so Update returns
		// early and never starts Cleanup a second time.
		target = null;
		guTarget = null;
		caTarget = null;
		toTarget = null;
		IsDead = true;
		sprite.Play("impact");
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
}
