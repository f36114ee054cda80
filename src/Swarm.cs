/*
 * A swarm unit that marches toward the other side, hurts enemies it touches and falls away once
 * its health is gone. Initialize waits a frame, randomises speed, applies owned upgrades, puts the
 * swarm's bottom at y and records its height above the ground. While Active, Update moves the
 * swarm along x at that same height. Two sprites cross-fade: when the health band changes, their
 * roles swap, the new active one becomes opaque and the other fades out. Once Inactive, the swarm
 * drifts at half speed, rises then falls, fades, and is destroyed below y -10. A won or lost level
 * sets its health to zero.
 */
using UnityEngine;
using System.Collections;

public class Swarm : MonoBehaviour 
{
	public _Upgrade[] Upgrades = new _Upgrade[0];
	
	public Team Team;
	
	public SwarmState SwarmState;
	
	public float Speed;
	
	public float GroundOffset;
	
	public float SplashFactor;
	
	public float SplashRange;
	
	public tk2dAnimatedSprite sprite1;
	
	public tk2dAnimatedSprite sprite2;

	public float SpeedVariance = 0.05f;

	public float Health = 500;
	
	public float MaxHealth = 500f;

	public float Damage = 100f;
	
	protected float ySpeedMax = 0.5f;
	
	protected float ySpeedMin = -2.5f;
	
	protected float ySpeedDelta = 2.0f;
	
	protected float alphaDelta = 0.5f;
	
	protected float ySpeed;
	
	protected Transform ground;
	
	protected BoxCollider boxCollider;
	
	protected tk2dAnimatedSprite activeSprite;
	
	protected tk2dAnimatedSprite inactiveSprite;
	
	/// <summary>
	/// The band name is also the name of the animation clip each sprite plays.
	/// </summary>
	protected string HealthPercent = "100";

    protected LevelManager levelManager;
	
	private void Start()
	{
		boxCollider = transform.GetComponent<BoxCollider>();
		
		ground = GameObject.Find("Ground").transform;
		
		sprite1.Play(HealthPercent);
		sprite2.Play(HealthPercent);
		
		sprite1.color = new Color(1f, 1f, 1f, 1f);
		sprite2.color = new Color(1f, 1f, 1f, 0f);
		
		activeSprite = sprite1;
		inactiveSprite = sprite2;

        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
	}
	
	private void Update()
	{
        CheckLevelState();

		if (SwarmState == SwarmState.Active)
		{
			string previousHealthPercent = HealthPercent;
			
			HealthPercent = "100";
			// The bands are strict greater-than checks. For example, 300 of 500 is 0.6, which
			// gives "75". Exactly 0.75 also gives "75".
			float healthFraction = Health / MaxHealth;
			
			if (healthFraction > 0.75f)
			{
				HealthPercent = "100";
			}
			else if (healthFraction > 0.5f)
			{
				HealthPercent = "75";
			}
			else if (healthFraction > 0.25f)
			{
				HealthPercent = "50";
			}
			else
			{
				HealthPercent = "25";
			}
			
			// A change of band hands the foreground to the other sprite. The old sprite keeps its
			// alpha and fades out further down.
			if (HealthPercent != previousHealthPercent)
			{
				if (activeSprite == sprite1)
				{
					activeSprite = sprite2;
					inactiveSprite = sprite1;
				}
				else
				{
					activeSprite = sprite1;
					inactiveSprite = sprite2;
				}

				activeSprite.color = new Color(1f, 1f, 1f, 1f);
			}
			
			// Play is called only when the clip differs, so the clip is not restarted every frame.
			if (activeSprite.clipId != activeSprite.GetClipIdByName(HealthPercent))			
			{
				activeSprite.Play(HealthPercent);	
			}
			
			float multi = 1f;
			// Friends move toward +x (the foes' side) and foes toward -x; the negative x scale
			// mirrors the sprite so it faces the way it moves.
			if (Team == Team.Foe)
			{
				multi = -1f;
				this.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				multi = 1f;
				this.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			
			// Position changes only in x here, by Speed per second. AlignToGround then sets y.
			transform.position = new Vector3(transform.position.x + Time.deltaTime * Speed * multi, transform.position.y, transform.position.z);
				
			AlignToGround();
			
			if (Health <= 0)
			{
				SwarmState = SwarmState.Inactive;
				// A starting ySpeed of +0.5 makes the dying swarm rise briefly before it falls.
				ySpeed = ySpeedMax;
			}
		}
		else
		{
			float multi = 1f;
			if (Team == Team.Foe)
			{
				multi = -1f;
				this.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				multi = 1f;
				this.transform.localScale = new Vector3(-1f, 1f, 1f);
			}

			// ySpeed drops by 2 per second down to -2.5. Starting from 0.5, it rises for 0.25 s
			// and then speeds up downward for 1.5 s.
			ySpeed -= ySpeedDelta * Time.deltaTime;
			
			if (ySpeed < ySpeedMin)
			{
				ySpeed = ySpeedMin;
			}
			
			float posY = transform.position.y + ySpeed * Time.deltaTime;

			float alpha =  activeSprite.color.a - alphaDelta * Time.deltaTime;
			if (alpha < 0)
			{	
				alpha = 0;
			}
			
			activeSprite.color = new Color(1f, 1f, 1f, alpha);
			
			transform.position = new Vector3(transform.position.x + Time.deltaTime * Speed / 2f * multi, posY, transform.position.z);
		}
		
		
		// Fading at 0.5 per second, a fully opaque sprite disappears in 2 seconds.
		if (inactiveSprite.color.a > 0)
		{
			float alpha =  inactiveSprite.color.a - alphaDelta * Time.deltaTime;
			if (alpha < 0)
			{	
				alpha = 0;
			}
			
			inactiveSprite.color = new Color(1f, 1f, 1f, alpha);
		}
		
		// Falling below this y removes the swarm.
		if (transform.position.y <= -10)
		{
			Debug.Log ("Destroying!");
			
			Destroy(this.gameObject);
		}
	}
	
	public void Initialize(float y, GameSaveContainer gameSaveContainer)
	{
		StartCoroutine(_Initialize(y, gameSaveContainer));
	}
	
	private IEnumerator _Initialize(float y, GameSaveContainer gameSaveContainer)
	{
		// Waiting one frame lets Start run first, so boxCollider and ground are set before
		// SetBottom and GetGroundOffset use them.
		yield return 0;
		
		// Subtracting SpeedVariance after drawing from 0 to twice it gives an even spread of plus
		// or minus SpeedVariance, which is ±0.05 by default.
		float speedVariance = Random.Range(0f, SpeedVariance * 2f) - SpeedVariance;
		Speed += speedVariance;


        foreach (_Upgrade upgrade in Upgrades)
        {
            if (gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
            {
                Damage += upgrade.Damage;
                // Upgrades raise Health but not MaxHealth. The fraction can then go above 1 and
                // still falls in the "100" band.
                Health += upgrade.Health;
            }
        }
		
		SetBottom(y);
		
		GroundOffset = GetGroundOffset();
	}
	
	public void SetBottom(float y)
	{
		// The collider center and size are local values, and this places the collider's bottom at
		// y. For example, size.y 1 and center.y 0 give a position y of y + 0.5.
		transform.position = new Vector3(transform.position.x, y + boxCollider.size.y / 2f - boxCollider.center.y, transform.position.z);
		
		UpdateZ();
	}
	
	private void UpdateZ()
	{
		// z follows how far the bottom is above GroundUnit.MinimumY, measured from -2. A swarm
		// standing lower gets a smaller z.
		float z = -2f + GetBottomPoint().y - GroundUnit.MinimumY;
		
		transform.position = new Vector3(transform.position.x, transform.position.y, z);
	}
	
	private float GetGroundOffset()
	{
		if (ground == null)
		{
			return -1f;
		}
		
		// The ray goes 1 unit down. Only hits on children of the ground object count, and their
		// transform y is used, not the hit point.
		RaycastHit[] hits = Physics.RaycastAll(this.transform.position, Vector3.down, 1f);
		
		float highestGround = -100f;
		
		for(int i = 0; i < hits.Length; i++)
		{
			RaycastHit hit = hits[i];
						
			if (hit.transform.parent == ground)
			{
				float trueGround = hit.transform.position.y;
				
				if (trueGround > highestGround)
				{
					highestGround = trueGround;
				}
			}
		}
		
		
		return this.transform.position.y - highestGround;		
	}
	
	protected void AlignToGround()
	{
		if (ground == null)
		{
			return;
		}
		
		RaycastHit[] hits = Physics.RaycastAll(this.transform.position, Vector3.down, 1f);
		
		float highestGround = -100f;
		
		for(int i = 0; i < hits.Length; i++)
		{
			RaycastHit hit = hits[i];
						
			if (hit.transform.parent == ground)
			{
				float trueGround = hit.transform.position.y;
				
				if (trueGround > highestGround)
				{
					highestGround = trueGround;
				}
			}
		}
		
		// Setting y to the highest ground plus the stored offset keeps the swarm at the height it
		// had when it was initialized.
		transform.position = new Vector3(transform.position.x, highestGround + GroundOffset, transform.position.z);
	}

	private Vector3 GetBottomPoint()
	{
		if (boxCollider == null)
		{
			return Vector3.zero;
		}
		
		return new Vector3(transform.position.x + boxCollider.center.x, transform.position.y + boxCollider.center.y - boxCollider.size.y / 2f, transform.position.z + boxCollider.center.z);
	}

    protected void CheckLevelState()
    {
        // Once health is at zero or below, the level state no longer matters.
        if (Health <= 0)
        {
            return;
        }

        if (levelManager.LevelState == LevelState.Won ||
            levelManager.LevelState == LevelState.Lost)
        {
            Health = 0;
        }
    }
	
	private void OnTriggerEnter(Collider other)
	{
		if (Health <= 0)
		{
			return;
		}
		
		GroundUnit otherGU = other.transform.GetComponent<GroundUnit>();
		if (otherGU != null)
		{
			if (otherGU.Team != Team)
			{
				
				float damage = Damage;
				// The target is hurt by no more than its remaining health, but the swarm always
				// loses its full Damage. For example, with Damage 100 against a unit with 30
				// health, the unit takes 30 and the swarm loses 100.
				if (otherGU.Health < damage)
					damage = otherGU.Health;
				
				otherGU.TakeDamage(null, damage, SplashFactor, SplashRange);
				Health -= Damage;
			}
			
			// Touching any ground unit ends the check here, even a friendly one, so the castle
			// test is skipped.
			return;
		}
		
		Castle castle = other.transform.GetComponent<Castle>();
		if (castle != null && castle.Team != Team)
		{
			float damage = Damage;
			if (castle.Health < damage)
				damage = castle.Health;
			
			castle.TakeDamage(null, damage);
			Health -= Damage;
		}
	}

	[System.Serializable]
	public class _Upgrade
	{
		public float Damage;

		public int Health;

        public string IDTag = string.Empty;
	}
}
