/*
 * A one-shot blast that destroys every unit within a horizontal range. Initialize starts a
 * coroutine that stores the unit lists, waits StartDelay, places the nuke beside the player, plays
 * a sound and spawns a jittered particle effect. Only then does it set isInitialized, and Update
 * does nothing until that happens. After that, Update flips the sprite every FlipDelay, fades it
 * in while RunDelay lasts, and deals damage on the frame NukeDelay reaches zero. Once both timers
 * are below zero, it fades the sprite out and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Nuke : MonoBehaviour
{
	public ParticleSystem appearParticleSystem;
	public Vector3 appearParticleSystemPosition;
	public Vector3 appearParticleSystemPositionVariance;
	
	public tk2dAnimatedSprite sprite;
	public ArrayList friendUnits;
	public ArrayList foeUnits;
	
	// GAME STATS

	public float FadeInSpeed = 1f;
	
	public float FadeOutSpeed = 1f;
	
	public float ScaleInSpeed = 1f;
	
	public float StartDelay = 1f;
	
	public float RunDelay = 3f;
	
	public float NukeDelay = 2f;

    public float SplashFactor;

    public float SplashRange;

    public float Range = 0.5f;
	
	public bool ShouldAffectFriends = true;

    public float FlipDelay = 1f;

    private float flipDelay;

	private bool isInitialized;

    public void Initialize(GroundUnit player, ArrayList friendUnits, ArrayList foeUnits)
    {
        StartCoroutine(_Initialize(player, friendUnits, foeUnits));
    }

	private IEnumerator _Initialize(GroundUnit player, ArrayList friendUnits, ArrayList foeUnits)
	{
		this.friendUnits = friendUnits;
		this.foeUnits = foeUnits;
		
		yield return new WaitForSeconds(StartDelay);
		
		
		transform.position = player.transform.position + new Vector3(0.5f, 0f, 0f);
		
		AudioController.Play("NukePoof");
		
		// The variance is the full width of the spread, and each axis offset is drawn from plus or
		// minus half of it. For example, an x variance of 1 gives an x offset between -0.5 and
		// 0.5.
		Vector3 pos = transform.position + appearParticleSystemPosition + 
			new Vector3(
			Random.Range(-appearParticleSystemPositionVariance.x / 2, appearParticleSystemPositionVariance.x / 2),
			Random.Range(-appearParticleSystemPositionVariance.y / 2, appearParticleSystemPositionVariance.y / 2),
			Random.Range(-appearParticleSystemPositionVariance.z / 2, appearParticleSystemPositionVariance.z / 2));
		
		Instantiate(appearParticleSystem, pos, Quaternion.identity);
		
		
		isInitialized = true;
	}
	
	private void Update()
	{
		if (!isInitialized)
		{
			return;
		}

        if (flipDelay < FlipDelay)
        {
            flipDelay += Time.deltaTime;
            if (flipDelay >= FlipDelay)
            {
                // Negating x mirrors the sprite. z drops by 0.001 on each flip, so the change adds
                // up over time.
                sprite.transform.localScale = new Vector3(
                    -sprite.transform.localScale.x,
                    sprite.transform.localScale.y,
                    sprite.transform.localScale.z - 0.001f);

                // Subtracting keeps the leftover time and brings flipDelay back below FlipDelay,
                // so the flip repeats every FlipDelay seconds.
                flipDelay -= FlipDelay;
            }       
        }
		
		// The fade-in only runs while RunDelay is still positive. If RunDelay runs out first, the
		// sprite stays at whatever alpha it has reached.
		if (sprite.color.a < 1f && RunDelay > 0f)
		{
			float alpha = sprite.color.a + FadeInSpeed * Time.deltaTime;
			if (alpha > 1f)
			{
				alpha = 1f;
			}
			
			sprite.color = new Color(1f, 1f, 1f, alpha);
		}
		
		if (RunDelay > 0f)
		{
			RunDelay -= Time.deltaTime;
		}
		
		if (NukeDelay > 0f)
		{
			NukeDelay -= Time.deltaTime;
			// The damage pass runs on one frame only. After NukeDelay drops to zero or below, the
			// outer check skips this block.
			if (NukeDelay <= 0)
			{
				if (ShouldAffectFriends)
				{
					foreach (GroundUnit gu in friendUnits)
					{
						// Only the x distance counts. With Range 0.5, a unit is hit if it stands
						// less than half a unit to either side.
						if (Mathf.Abs(gu.transform.position.x - transform.position.x) < Range)
						{
                            // The damage passed is the unit's own current health.
                            gu.TakeDamage(null, gu.Health, SplashFactor, SplashRange);
						}
					}
				}
				
				foreach (GroundUnit gu in foeUnits)
				{
					if (Mathf.Abs(gu.transform.position.x - transform.position.x) < Range)
					{
						gu.TakeDamage(null, gu.Health, SplashFactor, SplashRange);
					}
				}
			}
		}
		
		// The fade-out needs both timers to be strictly negative. The object is destroyed on the
		// frame alpha would go below zero.
		if (NukeDelay < 0 && RunDelay < 0)
		{	
			float alpha = sprite.color.a - FadeOutSpeed * Time.deltaTime;
			if (alpha < 0f)
			{
				Destroy(this.gameObject);
			}
			else
			{
				sprite.color = new Color(1f, 1f, 1f, alpha);
			}
		}
	}
}
