/*
 * A loot pickup that flies off with a randomized velocity and falls until its trigger touches a
 * child of Ground. After landing, it drifts toward the player when close. Update counts Lifetime
 * down to destroy it and TimeUntilFade down to start a looping alpha pulse. Consume plays a rise,
 * grow and fade sequence once, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class LootDrop : MonoBehaviour
{
	public tk2dSprite Sprite;
	public tk2dSprite ShadowSprite;
	public tk2dTextMesh Label;
	public LootType LootType;
	public float Lifetime;
	public float TimeUntilFade;
	public float FadeTime = 0.5f;
	public float FadeFrom = 1f;
	public Vector3 Velocity;
	public Vector3 VelocityVariance;
	public Vector3 Acceleration;
	public float SpriteOffsetVariance;
	public float FadeTo;
	public SoundType SpawnSoundType;
	public SoundType ConsumeSoundType;
	public Transform Ground;
	
	private bool isActive = true;
	private float lootValue;
	public float LootValue
	{
		get { return lootValue; }
		set
		{
			lootValue = value;
			// The label shows the value truncated toward zero, so 12.9 displays as 12.
			Label.text = "" + (int) value;
			Label.Commit();
		}
	}
	private float autoCollectDelay = 1f;

	private bool hasHitGround = false;
	public LevelManager levelManager;

	void Start()
	{
		// Each axis gets a uniform offset in [-variance, variance]; variance 2 draws from 0 to 4,
		// then subtracts 2.
		float x = Random.Range(0, 2f * VelocityVariance.x) - VelocityVariance.x;
		float y = Random.Range(0, 2f * VelocityVariance.y) - VelocityVariance.y;
		float z = Random.Range(0, 2f * VelocityVariance.z) - VelocityVariance.z;
		Velocity = new Vector3(Velocity.x + x, Velocity.y + y, Velocity.z + z);
		
		float verticalOffset = Random.Range(0, SpriteOffsetVariance);
		Sprite.transform.localPosition = new Vector3(Sprite.transform.localPosition.x, Sprite.transform.localPosition.y + verticalOffset, Sprite.transform.localPosition.z);
		ShadowSprite.transform.localPosition = new Vector3(ShadowSprite.transform.localPosition.x, ShadowSprite.transform.localPosition.y + verticalOffset, ShadowSprite.transform.localPosition.z);
		
		Hashtable hash = new Hashtable();
		hash.Add("scale", new Vector3(1.1f, 1.1f, 1.1f));
		hash.Add("time", 0.3f);
		// Scale ping-pongs to 1.1 over 0.3 seconds until Consume stops it.
		hash.Add("looptype", iTween.LoopType.pingPong);
		iTween.ScaleTo(Sprite.gameObject, hash);
		
		AudioController.Play("LootSpawn");
	}
	
	void Update()
	{
		// A Lifetime that starts below zero makes Update do nothing at all, so the drop neither
		// moves nor expires.
		if (Lifetime < 0)
			return;
		
		Lifetime -= Time.deltaTime;
		if (Lifetime < 0)
		{
			Destroy(gameObject);
			return;
		}
		
		if (!hasHitGround)
		{
			Velocity += Time.deltaTime * Acceleration;
			transform.position += Time.deltaTime * Velocity;
		}
		else if (levelManager.LevelState == LevelState.Won)
		{
			if (levelManager)
			{
				// After a win, drops within 2 units of the player on x wait autoCollectDelay
				// seconds, then glide in.
				if (Mathf.Abs(transform.position.x - levelManager.Player.transform.position.x) < 2)
				{
					if (autoCollectDelay > 0)
						autoCollectDelay -= Time.deltaTime;
					else
						transform.position = Vector3.Lerp(transform.position, levelManager.Player.transform.position, 4 * Time.deltaTime);
					return;
				}
			}
		}
		else
		{
			if (Mathf.Abs(transform.position.x - levelManager.Player.transform.position.x) < 0.25f)
			{
				// Lerp by 4 * deltaTime closes about 6.7% of the remaining gap per frame at 60
				// fps, so the approach slows near the player.
				transform.position = Vector3.Lerp(transform.position, levelManager.Player.transform.position, 4 * Time.deltaTime);
				return;
			}
		}
		
		if (TimeUntilFade >= 0)
		{
			TimeUntilFade -= Time.deltaTime;
			// TimeUntilFade is now negative, so this looping linear FadeFrom-to-FadeTo tween,
			// applied through SetAlpha, starts only once.
			if (TimeUntilFade < 0)
			{
				Hashtable hash = new Hashtable();
				hash.Add("from", FadeFrom);
				hash.Add("to", FadeTo);
				hash.Add("time", FadeTime);
				hash.Add("easetype", iTween.EaseType.linear);
				hash.Add("looptype", iTween.LoopType.pingPong);
				hash.Add("onupdate", "SetAlpha");
				iTween.ValueTo(gameObject, hash);
			}
		}
		
		// Copies the sprite color whenever the alphas differ, so the label fades with the sprite.
		if (Label.color.a != Sprite.color.a)
		{
			Label.color = Sprite.color;
			Label.Commit();
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (Ground == null)
		{
			return;
		}
		if (hasHitGround)
		{
			return;
		}
		// Only a collider whose parent is Ground counts; landing makes the shadow fully opaque.
		if (other.transform.parent == Ground)
		{
			hasHitGround = true;
			ShadowSprite.color = new Color(1,1,1,1);
		}
	}
	
	public void Consume()
	{
		if (!isActive) return;
		StartCoroutine(_Consume());
	}
	
	private IEnumerator _Consume()
	{
		isActive = false;
		
		iTween.Stop(Sprite.gameObject);
		iTween.MoveBy(Sprite.gameObject, new Vector3(0, 0.5f, 0), 0.3f);
		Sprite.color = new Color(1, 1, 1, 1);
		
		AudioController.Play("LootConsume2");
		
		// Each 0.3-second wait matches a 0.3-second tween: first the rise, then the grow to 1.5
		// and fade to zero.
		yield return new WaitForSeconds(0.3f);
		
		Hashtable hash = new Hashtable();
		hash.Add("scale", new Vector3(1.5f, 1.5f, 1.5f));
		hash.Add("time", 0.3f);
		iTween.ScaleTo(Sprite.gameObject, hash);
		
		hash = new Hashtable();
		hash.Add("from", Sprite.color.a);
		hash.Add("to", 0f);
		hash.Add("time", 0.3f);
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("looptype", iTween.LoopType.none);
		hash.Add("onupdate", "SetAlpha");
		iTween.ValueTo(gameObject, hash);
		
		yield return new WaitForSeconds(0.3f);
		
		Destroy(gameObject);
	}
	
	public void SetAlpha(float a)
	{
		// Skips the update once Sprite is missing or destroyed.
		if (Sprite != null)
			Sprite.color = new Color(1, 1, 1, a);
	}
}
