/*
 * Animates the treehouse with two independent timer machines in Update. In one, the hero slides
 * between a shown and a hidden position. In the other, after a wait, the inside sprite blinks in
 * SparkLoops rounds of SparkCount flashes before the wait starts again. Start launches a looping
 * head bob and primes both machines, so the hero begins in its shown phase.
 */
using UnityEngine;
using System.Collections;

public class OverviewScreen_Treehouse : MonoBehaviour
{
	public Transform HeroTransform;
	public Transform HeroHeadTransform;
	public UISprite InsideSprite;
	public float HeroHideTime;
	public float HeroShowTime;
	public float SparkHideTime;
	public float SparkOnTime;
	public float SparkOffTime;
	public float SparkLoopDelayTime;
	public int SparkCount;
	public int SparkLoops;

	private float heroHideTimer;
	private float heroShowTimer;
	private float sparkHideTimer;
	private float sparkOnTimer;
	private float sparkOffTimer;
	private float sparkLoopDelayTimer;
	private int sparkCount;
	private int sparkLoops;
	
	
	// Use this for initialization
	void Start ()
	{
		GameObject target = HeroHeadTransform.gameObject;
		Hashtable args = new Hashtable();
		args.Add("delay", 0.0f);
		args.Add("amount", new Vector3(0.0f, 0.005f, 0.0f));
		args.Add("time", 0.6f);
		args.Add("easetype", iTween.EaseType.easeOutSine);
		args.Add("looptype", iTween.LoopType.pingPong);
		
		iTween.MoveBy(target, args);
		
		heroShowTimer = HeroShowTime;
		sparkHideTimer = SparkHideTime;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// In the hero cycle, when the show timer runs out the hero tweens to x -150 and the hide
		// timer starts; when that timer runs out the hero tweens back to x 11 and the show timer
		// restarts.
		if(heroHideTimer > 0.0f)
		{
			heroHideTimer -= Time.deltaTime;
			if(heroHideTimer <= 0.0f)
			{
				TweenPosition.Begin(HeroTransform.gameObject, 0.5f, new Vector3(11f, 162f, 0f));
				heroShowTimer = HeroShowTime;
			}
		}
		else if(heroShowTimer > 0)
		{
			heroShowTimer -= Time.deltaTime;	
			if(heroShowTimer <= 0.0f)
			{
				TweenPosition.Begin(HeroTransform.gameObject, 0.5f, new Vector3(-150f, 162f, 0f));
				heroHideTimer = HeroHideTime;
			}
		}
		
		// If SparkHideTime is zero or below, this wait never starts and the final else keeps
		// resetting it, so no sparks ever run.
		if(sparkHideTimer > 0)
		{
			sparkHideTimer -= Time.deltaTime;
			if(sparkHideTimer <= 0.0f)
			{
				sparkOnTimer = SparkOnTime;
				sparkLoops = SparkLoops;
				sparkCount = SparkCount;
				sparkLoopDelayTimer = SparkLoopDelayTime;
			}
		}
		else if(sparkLoops > 0)
		{
			// Within a loop the delay runs first. Each flash then shows "Inside1" for SparkOnTime
			// and "Inside0" for SparkOffTime, and each finished off phase counts one flash down.
			if(sparkCount > 0)
			{
				if(sparkLoopDelayTimer > 0)
				{
					sparkLoopDelayTimer -= Time.deltaTime;	
					
					if(sparkLoopDelayTimer <= 0.0f)
					{
						// Checks the static CurrentMenu, so the heal sounds are not played while
						// another menu is current.
						if(MenuManager.CurrentMenu == "OverviewScreen")
						{
							AudioController.Play("Castle_Heal_a");
							AudioController.Play("Castle_Heal_b");
						}
					}
				}
				else if(sparkOnTimer > 0)
				{
					
					sparkOnTimer -= Time.deltaTime;
					InsideSprite.spriteName = "MainPlayground_TreeHouse_Inside1";					
					if(sparkOnTimer <= 0.0f)
					{
						sparkOffTimer = SparkOffTime;
					}
				}
				else if(sparkOffTimer > 0)
				{
					sparkOffTimer -= Time.deltaTime;
					InsideSprite.spriteName = "MainPlayground_TreeHouse_Inside0";					
					if(sparkOffTimer <= 0.0f)
					{
						sparkOnTimer = SparkOnTime;
						sparkCount--;
					}
				}
			}
			else
			{
				// Once SparkCount flashes are done, one loop is used up and the count and delay
				// reset; when sparkLoops reaches 0, the else below restarts the wait.
				sparkLoops--;
				sparkCount = SparkCount;
				sparkLoopDelayTimer = SparkLoopDelayTime;
			}
		}
		else
		{
			sparkHideTimer = SparkHideTime;
		}
	}
}
