/*
 * Controls a unit's health bar: Show sets its color and length from a health fraction and asks for
 * a full-opacity reset, and Update applies that reset, then fades the bar out after FadeDelay
 * seconds while the unit is unselected or fades it in while selected.
 */
using UnityEngine;

public class UnitUI : MonoBehaviour {
	public tk2dAnimatedSprite healthBar;	
	public tk2dSprite healthBarBG;
	
	public bool IsSelected;
	public bool ResetAlphaAndDelay; 
	private float delay;
	private float alpha;
	
	public float FadeSpeed = 1.0f;
	public float FadeDelay = 1.0f;
	
	void Start()
	{
		// Puts the bar 0.0001 below the background on z so the two never share a depth.
		healthBar.transform.position = new Vector3(healthBar.transform.position.x, healthBar.transform.position.y, healthBarBG.transform.position.z - 0.0001f);
	}

	void Update()
	{
		if(ResetAlphaAndDelay)
		{
			alpha = 1f;
			delay = FadeDelay;
			ResetAlphaAndDelay = false;
			
			healthBar.color = new Color(1,1,1,alpha);
			healthBarBG.color = new Color(1,1,1,alpha);
		}
		
		if(!IsSelected && alpha > 0.0f) {
			if(delay > 0.0f) {
				delay -= Time.deltaTime;
			}
			else {
				alpha -= Time.deltaTime * FadeSpeed;
				
				if(alpha < 0.0f) {
					alpha = 0.0f;
				}
				
				healthBar.color = new Color(1,1,1,alpha);
				healthBarBG.color = new Color(1,1,1,alpha);
			}
		}		
		else if(IsSelected && alpha < 1.0f) {
			alpha += Time.deltaTime * FadeSpeed;
			
			if(alpha > 1.0f) {
				alpha = 1.0f;
			}
			
			healthBar.color = new Color(1,1,1,alpha);
			healthBarBG.color = new Color(1,1,1,alpha);
		}
	}
	
	public void Show(float percentage)
	{
		if(percentage < 0)
			percentage = 0;
		
		if(percentage > 1)
			percentage = 1;
		
		// Bands are exclusive at their lower edge: 0.6 plays yellow, and exactly 0.3 plays red.
		if(percentage > 0.7f) 
			healthBar.Play("green");
		else if(percentage > 0.5f) 
			healthBar.Play("yellow");
		else if(percentage > 0.3f) 
			healthBar.Play("orange");
		else 
			healthBar.Play("red");
						
		ResetAlphaAndDelay = true;
		
		// These use the current alpha; the jump to full opacity happens in the next Update.
		healthBar.color = new Color(1,1,1,alpha);
		healthBarBG.color = new Color(1,1,1,alpha);
	
		healthBar.scale = new Vector3(percentage, 1, 1);
	}
}
