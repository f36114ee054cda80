/*
 * Slides two sets of four corner panels, one for the unit loadout and one for the special-attack
 * loadout, in and out of view with NGUI position tweens. Start finds every panel under its corner
 * anchor and pushes each one off by its SlideDistance, so both sets begin hidden. Show and Hide
 * choose a set by LoadoutUIMode and tween each of its panels toward VisiblePosition or toward
 * VisiblePosition plus SlideDistance, over that panel's SlideTime. Both return at once while the
 * tweens play.
 */
using System.Collections;
using UnityEngine;

public class LoadoutUI : MonoBehaviour
{
	/// <summary>
	/// Each panel is found in Start by a fixed child path. If an anchor or panel is renamed in the
	/// scene, Find returns null and Start throws before any later panel is set.
	/// </summary>
	private SlidingUIPanel topLeftPanel_Units;
	private SlidingUIPanel topRightPanel_Units;
	private SlidingUIPanel bottomLeftPanel_Units;
	private SlidingUIPanel bottomRightPanel_Units;
	private SlidingUIPanel topLeftPanel_SpecialAttacks;
	private SlidingUIPanel topRightPanel_SpecialAttacks;
	private SlidingUIPanel bottomLeftPanel_SpecialAttacks;
	private SlidingUIPanel bottomRightPanel_SpecialAttacks;

	private void Start()
	{
		// Sets iTween's shared default ease type for every later iTween call, not only for these
		// panels, which move through TweenPosition.
		iTween.Defaults.easeType = iTween.EaseType.linear;
		topLeftPanel_Units = transform.Find("TopLeftAnchor").Find("TopLeftPanel_Units").GetComponent<SlidingUIPanel>();
		topRightPanel_Units = transform.Find("TopRightAnchor").Find("TopRightPanel_Units").GetComponent<SlidingUIPanel>();
		bottomLeftPanel_Units = transform.Find("BottomLeftAnchor").Find("BottomLeftPanel_Units").GetComponent<SlidingUIPanel>();
		bottomRightPanel_Units = transform.Find("BottomRightAnchor").Find("BottomRightPanel_Units").GetComponent<SlidingUIPanel>();
		// Each panel moves from its placed position by SlideDistance. Hide targets VisiblePosition
		// plus the same offset, so the two agree only when the panel is placed at its
		// VisiblePosition. For example, a SlideDistance of (-400, 0, 0) parks the panel 400 units
		// to the left.
		topLeftPanel_Units.transform.localPosition += topLeftPanel_Units.SlideDistance;
		topRightPanel_Units.transform.localPosition += topRightPanel_Units.SlideDistance;
		bottomLeftPanel_Units.transform.localPosition += bottomLeftPanel_Units.SlideDistance;
		bottomRightPanel_Units.transform.localPosition += bottomRightPanel_Units.SlideDistance;
		topLeftPanel_SpecialAttacks = transform.Find("TopLeftAnchor").Find("TopLeftPanel_SpecialAttacks").GetComponent<SlidingUIPanel>();
		topRightPanel_SpecialAttacks = transform.Find("TopRightAnchor").Find("TopRightPanel_SpecialAttacks").GetComponent<SlidingUIPanel>();
		bottomLeftPanel_SpecialAttacks = transform.Find("BottomLeftAnchor").Find("BottomLeftPanel_SpecialAttacks").GetComponent<SlidingUIPanel>();
		bottomRightPanel_SpecialAttacks = transform.Find("BottomRightAnchor").Find("BottomRightPanel_SpecialAttacks").GetComponent<SlidingUIPanel>();
		topLeftPanel_SpecialAttacks.transform.localPosition += topLeftPanel_SpecialAttacks.SlideDistance;
		topRightPanel_SpecialAttacks.transform.localPosition += topRightPanel_SpecialAttacks.SlideDistance;
		bottomLeftPanel_SpecialAttacks.transform.localPosition += bottomLeftPanel_SpecialAttacks.SlideDistance;
		bottomRightPanel_SpecialAttacks.transform.localPosition += bottomRightPanel_SpecialAttacks.SlideDistance;
	}

	private void Update()
	{
	}

	public float Hide(LoadoutUIMode mode)
	{
		// Returns a fixed 1 right away, without reading any SlideTime. The slide runs on in the
		// coroutine after this returns.
		StartCoroutine(_Hide(mode));
		return 1f;
	}

	public float Show(LoadoutUIMode mode)
	{
		StartCoroutine(_Show(mode));
		return 1f;
	}

	private IEnumerator _Hide(LoadoutUIMode mode)
	{
		// A mode other than the two handled here starts no tweens; the coroutine only waits.
		if (mode == LoadoutUIMode.UnitLoadout)
		{
			TweenPosition.Begin(topLeftPanel_Units.gameObject, topLeftPanel_Units.SlideTime, topLeftPanel_Units.VisiblePosition + topLeftPanel_Units.SlideDistance);
			TweenPosition.Begin(topRightPanel_Units.gameObject, topRightPanel_Units.SlideTime, topRightPanel_Units.VisiblePosition + topRightPanel_Units.SlideDistance);
			TweenPosition.Begin(bottomLeftPanel_Units.gameObject, bottomLeftPanel_Units.SlideTime, bottomLeftPanel_Units.VisiblePosition + bottomLeftPanel_Units.SlideDistance);
			TweenPosition.Begin(bottomRightPanel_Units.gameObject, bottomRightPanel_Units.SlideTime, bottomRightPanel_Units.VisiblePosition + bottomRightPanel_Units.SlideDistance);
		}
		else if (mode == LoadoutUIMode.SpecialAttackLoadout)
		{
			TweenPosition.Begin(topLeftPanel_SpecialAttacks.gameObject, topLeftPanel_SpecialAttacks.SlideTime, topLeftPanel_SpecialAttacks.VisiblePosition + topLeftPanel_SpecialAttacks.SlideDistance);
			TweenPosition.Begin(topRightPanel_SpecialAttacks.gameObject, topRightPanel_SpecialAttacks.SlideTime, topRightPanel_SpecialAttacks.VisiblePosition + topRightPanel_SpecialAttacks.SlideDistance);
			TweenPosition.Begin(bottomLeftPanel_SpecialAttacks.gameObject, bottomLeftPanel_SpecialAttacks.SlideTime, bottomLeftPanel_SpecialAttacks.VisiblePosition + bottomLeftPanel_SpecialAttacks.SlideDistance);
			TweenPosition.Begin(bottomRightPanel_SpecialAttacks.gameObject, bottomRightPanel_SpecialAttacks.SlideTime, bottomRightPanel_SpecialAttacks.VisiblePosition + bottomRightPanel_SpecialAttacks.SlideDistance);
		}
		// The wait always uses the top-left unit panel's SlideTime, even in special-attack mode.
		// Nothing runs after it.
		yield return new WaitForSeconds(topLeftPanel_Units.SlideTime);
	}

	private IEnumerator _Show(LoadoutUIMode mode)
	{
		if (mode == LoadoutUIMode.UnitLoadout)
		{
			TweenPosition.Begin(topLeftPanel_Units.gameObject, topLeftPanel_Units.SlideTime, topLeftPanel_Units.VisiblePosition);
			TweenPosition.Begin(topRightPanel_Units.gameObject, topRightPanel_Units.SlideTime, topRightPanel_Units.VisiblePosition + topRightPanel_Units.SlideDistance);
			TweenPosition.Begin(bottomLeftPanel_Units.gameObject, bottomLeftPanel_Units.SlideTime, bottomLeftPanel_Units.VisiblePosition);
			TweenPosition.Begin(bottomRightPanel_Units.gameObject, bottomRightPanel_Units.SlideTime, bottomRightPanel_Units.VisiblePosition);
		}
		else if (mode == LoadoutUIMode.SpecialAttackLoadout)
		{
			TweenPosition.Begin(topLeftPanel_SpecialAttacks.gameObject, topLeftPanel_SpecialAttacks.SlideTime, topLeftPanel_SpecialAttacks.VisiblePosition);
			TweenPosition.Begin(topRightPanel_SpecialAttacks.gameObject, topRightPanel_SpecialAttacks.SlideTime, topRightPanel_SpecialAttacks.VisiblePosition);
			TweenPosition.Begin(bottomLeftPanel_SpecialAttacks.gameObject, bottomLeftPanel_SpecialAttacks.SlideTime, bottomLeftPanel_SpecialAttacks.VisiblePosition);
			TweenPosition.Begin(bottomRightPanel_SpecialAttacks.gameObject, bottomRightPanel_SpecialAttacks.SlideTime, bottomRightPanel_SpecialAttacks.VisiblePosition);
		}
		yield return new WaitForSeconds(topLeftPanel_Units.SlideTime);
	}
}
