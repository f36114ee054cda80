/*
 * Moves a UI item between a resting pose and a hidden pose. Awake records the rest position and
 * scale, works out the hidden pose, snaps the item there and marks it hidden. Show and Hide pick a
 * target pose, start a countdown and return that countdown so callers can wait on it. Update does
 * nothing until the countdown runs out, then eases toward the target each frame. Show can also
 * schedule a Hide after autoHideDelay.
 */
using UnityEngine;
using System.Collections;

public class MenuItemAnimator : MonoBehaviour 
{
	public float strength = 10f;
	
	public float delay = 0.2f;
	public float hideDelay = 0.2f;
	
	public bool animatePosition = false;
	
	[HideInInspector]
	public Vector3 posTo;
	public Vector3 posFrom;
	
	public bool animateScale = true;
	
	[HideInInspector]
	public Vector3 scaleTo;
	public Vector3 scaleFrom;
	
	/// <summary>
	/// The huge starting value keeps Update idle until the first Show or Hide sets a real delay.
	/// </summary>
	private float currentDelay = 500000f;
	
	private Vector3 posA;
	private Vector3 posB;
	
	private Vector3 scaleA;
	private Vector3 scaleB;

    public Vector3 iPhone5Offset;

	public bool hidden;

	public bool autoHide;

	public float autoHideDelay;
	
	void Awake() 
	{
        // The offset is added before either pose is recorded, so both the rest and the hidden pose
        // include it.
        transform.localPosition += iPhone5Offset;
		
		posA = transform.localPosition;
		posB = transform.localPosition + posFrom;
		
		scaleA = transform.localScale;
		scaleB = scaleFrom;
		
		scaleTo = transform.localScale;
		
		if (animatePosition)
		{
			transform.localPosition = posB;	
		}
		
		if (animateScale)
		{
			transform.localScale = scaleB;
		}

		hidden = true;
	}
	
	public float Show()
	{
		if (!hidden)
		{
			// Calling Show again while shown does nothing: the targets stay the same, no new
			// auto-hide is started, and 0 tells the caller there is nothing to wait for.
			return 0f;
		}
		
		if (animatePosition)
		{
			posTo = posA;
		}
		
		if (animateScale)
		{
			scaleTo = scaleA;
		}
		
		currentDelay = delay;
		
		hidden = false;
		
		if (autoHide)
		{
			StartCoroutine(_AutoHide());
		}
		
		return currentDelay;
	}
	
	private IEnumerator _AutoHide()
	{
		yield return new WaitForSeconds(autoHideDelay);
		
		Hide();
	}
	
	public float Hide()
	{
		if (hidden)
		{
			return 0f;
		}
		
		currentDelay = hideDelay;
		
		if (animatePosition)
		{
			posTo = posB;
		}
		
		if (animateScale)
		{
			scaleTo = scaleB;
		}
		
		hidden = true;

		return currentDelay;
	}
	
	void Update() 
	{
		if (currentDelay > 0f)
		{
			currentDelay -= Time.deltaTime;
			
			return;
		}
		
		if (animatePosition)
		{
			// The Lerp factor depends on frame time, so the motion eases out. With strength 10 at
			// 60 fps, each frame covers about a sixth of the remaining gap.
			transform.localPosition = Vector3.Lerp(transform.localPosition, posTo, Time.deltaTime * strength);
		}
		
		if (animateScale)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, scaleTo, Time.deltaTime * strength);
		}
	}
}
