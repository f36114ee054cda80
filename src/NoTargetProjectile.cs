/*
 * Flies a projectile straight along x in its team's forward direction and damages the first enemy
 * GroundUnit, Castle or Tower it touches. Initialize places it at the shooter plus an offset that
 * is mirrored for non-Friend teams. Update waits out Delay, then moves until MaxAirTime is spent.
 * Contacts wait for Delay, and IsDead is checked both before and after that wait, so each
 * projectile applies damage at most once before Cleanup destroys it.
 */
using UnityEngine;
using System.Collections;

public class NoTargetProjectile : MonoBehaviour {
	public float Speed = 0.5f;
	public float VerticalSpeed = 0.1f;
	public float Damage = 100f;
	public float MaxAirTime = 2f;
	public float Debuff;
	
	public float SplashFactor;
	public float SplashRange;

	public string SoundClipID;
	
	public GroundUnit GroundUnit;
	public Team Team;
	public Vector3 StartPositionOffset;
	public float Delay = 0f;
	
	protected tk2dAnimatedSprite sprite;
	protected bool IsDead = false;
	
	private void Start () {
		sprite = transform.Find("AnimatedSprite").GetComponent<tk2dAnimatedSprite>();
	}
	
	public void Initialize () {
		if(Team == Team.Friend) {
			transform.position = GroundUnit.transform.position + StartPositionOffset;
		}
		else {
			transform.position = GroundUnit.transform.position + new Vector3(-StartPositionOffset.x, StartPositionOffset.y, StartPositionOffset.z);
		}
		
		// z is nudged 0.0001 below the shooter-based position.
		this.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.0001f);
	}
	
    public virtual void Update()
    {
		if(LevelManager.IsPaused) {
			return;
		}
		if(IsDead) {
			return;
		}
		
		
		if(Delay > 0f) {
			Delay -= Time.deltaTime;
			if(Delay <= 0f) {
				if(SoundClipID != string.Empty) {
					AudioController.Play(SoundClipID, 1f);
				}
			}
		}
		// air time is over
		else if(MaxAirTime <= 0f) {
			StartCoroutine(Cleanup());
		}
		else {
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
			// There is no vertical movement, so the projectile keeps the height it started at.
			transform.position = new Vector3(transform.position.x + Time.deltaTime * Speed * forwardMod, transform.position.y, transform.position.z);
		}
    }
	
	public virtual void OnTriggerEnter(Collider other) {
		StartCoroutine(_OnTriggerEnter(other));
	}
	
	private IEnumerator _OnTriggerEnter(Collider other) {
		if(IsDead) {
			yield break;
		}
		// wait for delay
		while(Delay > 0f) {
			yield return new WaitForSeconds(0.1f);
		}
		
		// Another hit may have ended the projectile, or the collider been destroyed, during the wait.
		if(IsDead || other == null) {
			yield break;
		}
		
		GroundUnit gu = other.transform.GetComponent<GroundUnit>();
		// target is an enemy unit
		if(gu != null && gu.Team != this.Team && gu.Health > 0f) {
			gu.TakeDamage(this.GroundUnit, Damage, SplashFactor, SplashRange);
			gu.TakeDebuff(GroundUnit, Debuff, SplashFactor, SplashRange);
			StartCoroutine(Cleanup());
			AudioController.Play("Splash", 1f);
			yield break;
		}
		
		Castle c = other.transform.GetComponent<Castle>();
		// Castles and towers are only tried when the collider carries no damageable GroundUnit, so
		// the first matching type wins.
		if(c != null && c.Team != this.Team) {
			c.TakeDamage(this.GroundUnit, Damage);
			StartCoroutine(Cleanup());
			AudioController.Play("Splash", 1f);
			yield break;
		}
		
		Tower tower = other.transform.GetComponent<Tower>();
		if(tower != null && tower.Team != this.Team) {
			tower.TakeDamage(this.GroundUnit, Damage);
			StartCoroutine(Cleanup());
			AudioController.Play("Splash", 1f);
			yield break;
		}
	}
	
	public virtual IEnumerator Cleanup() {
		// IsDead is set first, so Update and any pending contact coroutine stop before the impact
		// clip plays.
		IsDead = true;
		sprite.Play("impact");
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
}
