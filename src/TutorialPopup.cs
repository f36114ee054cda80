/*
 * Runs a timed tutorial callout through phases driven by Update. It waits out delay, optionally
 * moving under a named anchor at that point. It then shows for showTime while fading in, sliding
 * toward its placed position and pulsing the move arrows. Last, it fades out, slides back out and
 * destroys itself. Start sets the hidden starting state, places the edge arrows and records where
 * the slide ends. No phase advances while LevelManager.IsPaused.
 */
using System;
using UnityEngine;

public class TutorialPopup : MonoBehaviour
{
	public UISprite CoreSprite;
	public UISprite LeftArrow;
	public UISprite RightArrow;
	public UISprite TopArrow;
	public UISprite BottomArrow;
	public UILabel TextLabel;
	public UISprite LeftMoveArrow;
	public UISprite RightMoveArrow;
	public string ParentAnchor = string.Empty;
	public float fadeSpeed = 2f;
	public float moveArrowFadeSpeed = 0.2f;
	public float delay = 1f;
	public float showTime = 2f;
	public bool LeftArrowOn;
	public bool RightArrowOn;
	public bool TopArrowOn;
	public bool BottomArrowOn;
	public Vector3 Position;
	public float LeftArrowY;
	public float RightArrowY;
	public float TopArrowX;
	public float BottomArrowX;
	public bool MoveArrowsOn;
	public bool ShouldAlphaIn;
	public bool ShouldSlideIn;
	public Vector3 StartPosition;
	private float moveArrowAlpha;
	private int moveArrowDirection = 1;
	private Vector3 initialPosition;

	private void Start()
	{
		if (ShouldAlphaIn)
		{
			CoreSprite.alpha = 0f;
			LeftArrow.alpha = 0f;
			RightArrow.alpha = 0f;
			TopArrow.alpha = 0f;
			BottomArrow.alpha = 0f;
			TextLabel.alpha = 0f;
			LeftMoveArrow.alpha = 0f;
			RightMoveArrow.alpha = 0f;
		}
		// Only the coordinate along each arrow's edge comes from the Inspector: Y for the side
		// arrows, X for the top and bottom arrows.
		LeftArrow.transform.localPosition = new Vector3(LeftArrow.transform.localPosition.x, LeftArrowY, LeftArrow.transform.localPosition.z);
		RightArrow.transform.localPosition = new Vector3(RightArrow.transform.localPosition.x, RightArrowY, RightArrow.transform.localPosition.z);
		TopArrow.transform.localPosition = new Vector3(TopArrowX, TopArrow.transform.localPosition.y, TopArrow.transform.localPosition.z);
		BottomArrow.transform.localPosition = new Vector3(BottomArrowX, BottomArrow.transform.localPosition.y, BottomArrow.transform.localPosition.z);
		if (ShouldSlideIn)
		{
			// The placed position is the slide's target. The popup starts offset by StartPosition
			// and returns to that offset before it is destroyed.
			initialPosition = transform.localPosition;
			transform.localPosition += StartPosition;
		}
		if (!MoveArrowsOn)
		{
			if (LeftMoveArrow != null)
			{
				LeftMoveArrow.alpha = 0f;
			}
			if (RightMoveArrow != null)
			{
				RightMoveArrow.alpha = 0f;
			}
		}
	}

	private void Update()
	{
		if (LevelManager.IsPaused)
		{
			return;
		}
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			// Reparenting happens once, in the frame the delay runs out. That frame still returns,
			// so showing begins the next frame. If no object has the anchor's name, the popup
			// stays where it is.
			if (delay <= 0f && ParentAnchor != string.Empty)
			{
				GameObject anchor = GameObject.Find(ParentAnchor);
				if ((bool)anchor)
				{
					transform.parent = anchor.transform;
					transform.localPosition = Position;
					transform.localScale = new Vector3(1f, 1f, 1f);
					base.gameObject.layer = transform.parent.gameObject.layer;
				}
			}
			return;
		}
		if (showTime > 0f)
		{
			showTime -= Time.deltaTime;
			if (ShouldAlphaIn)
			{
				float alpha = CoreSprite.alpha;
				if (alpha < 1f)
				{
					// For example, a fadeSpeed of 2 takes alpha from 0 to 1 in about half a
					// second. Arrows whose flag is off keep the alpha that Start gave them.
					alpha += Time.deltaTime * fadeSpeed;
					CoreSprite.alpha = alpha;
					if (LeftArrowOn)
					{
						LeftArrow.alpha = alpha;
					}
					if (RightArrowOn)
					{
						RightArrow.alpha = alpha;
					}
					if (TopArrowOn)
					{
						TopArrow.alpha = alpha;
					}
					if (BottomArrowOn)
					{
						BottomArrow.alpha = alpha;
					}
					TextLabel.alpha = alpha;
				}
			}
			if (ShouldSlideIn)
			{
				// Lerping by Time.deltaTime closes that fraction of the remaining gap each frame,
				// about 1.7% at 60 fps, so the popup eases in without quite arriving.
				transform.localPosition = Vector3.Lerp(transform.localPosition, initialPosition, Time.deltaTime);
			}
			if (MoveArrowsOn)
			{
				if (moveArrowDirection > 0)
				{
					// The move arrows cross-fade: the left one rises to 1 and then falls to 0, and
					// the right one is always 1 minus the left. At 0.2 per second, one rise takes
					// 5 seconds, longer than the default showTime of 2.
					LeftMoveArrow.alpha += Time.deltaTime * moveArrowFadeSpeed;
					if (LeftMoveArrow.alpha > 1f)
					{
						LeftMoveArrow.alpha = 1f;
						moveArrowDirection = -1;
					}
					RightMoveArrow.alpha = 1f - LeftMoveArrow.alpha;
					return;
				}
				LeftMoveArrow.alpha -= Time.deltaTime * moveArrowFadeSpeed;
				if (LeftMoveArrow.alpha < 0f)
				{
					LeftMoveArrow.alpha = 0f;
					moveArrowDirection = 1;
				}
				RightMoveArrow.alpha = 1f - LeftMoveArrow.alpha;
			}
			return;
		}
		else if (ShouldAlphaIn)
		{
			// Fade-out returns every frame until alpha reaches 0. It then falls through to the
			// slide-out and destroy below.
			float alpha = CoreSprite.alpha;
			if (alpha > 0f)
			{
				alpha -= Time.deltaTime * fadeSpeed;
				CoreSprite.alpha = alpha;
				if (LeftArrowOn)
				{
					LeftArrow.alpha = alpha;
				}
				if (RightArrowOn)
				{
					RightArrow.alpha = alpha;
				}
				if (TopArrowOn)
				{
					TopArrow.alpha = alpha;
				}
				if (BottomArrowOn)
				{
					BottomArrow.alpha = alpha;
				}
				TextLabel.alpha = alpha;
				if (MoveArrowsOn)
				{
					// Min keeps move arrows from brightening while the main sprite fades out.
					LeftMoveArrow.alpha = Mathf.Min(alpha, LeftMoveArrow.alpha);
					RightMoveArrow.alpha = Mathf.Min(alpha, RightMoveArrow.alpha);
				}
				return;
			}
		}
		if (ShouldSlideIn)
		{
			if (ShouldSlideIn)
			{
				transform.localPosition = Vector3.Lerp(transform.localPosition, initialPosition + StartPosition, Time.deltaTime);
			}
			// Destroy waits until the popup is within 0.01 units of its offset start position.
			// Without a slide-in, the popup is destroyed as soon as showing and any fade-out end.
			if (Vector3.Distance(transform.localPosition, initialPosition + StartPosition) > 0.01f)
			{
				return;
			}
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
