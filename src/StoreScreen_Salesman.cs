/*
 * Animates a salesman figure that rises from below, blinks and sinks away in a loop. Start records
 * the home positions of the body and hands, drops both 500 units down and hides the eyes. Activate
 * runs the _Animate loop, which checks IsActive after every wait and clears IsAnimating when it
 * exits. Deactivate clears IsActive, and _Deactivate waits for IsAnimating to clear before
 * snapping both parts back below their home positions.
 */
using UnityEngine;
using System.Collections;

public class StoreScreen_Salesman : MonoBehaviour {

	// Use this for initialization
	void Start () {
        CoreStartPos = Core.transform.localPosition;
        HandsStartPos = Hands.transform.localPosition;
        Core.transform.localPosition = Core.transform.localPosition - new Vector3(0, 500, 0);
        Hands.transform.localPosition = Hands.transform.localPosition - new Vector3(0, 500, 0);

        Eyes.alpha = 0;
	}
	
    /// <summary>
    /// Every call stops any earlier _Animate or _Deactivate run, then starts a new _Animate coroutine.
    /// </summary>
    public void Activate()
    {
        StopAllCoroutines();
        StartCoroutine(_Animate());
        IsActive = true;
    }

    public void Deactivate()
    {
        if (!IsActive)
            return;
        IsActive = false;
        StartCoroutine(_Deactivate());
    }

    IEnumerator _Deactivate()
    {
        // Polls every 0.1 s, so the reset happens only after _Animate has seen IsActive false at
        // its next check and exited.
        while (IsAnimating)
        {
            yield return new WaitForSeconds(0.1f);
        }

        Core.transform.localPosition = CoreStartPos - new Vector3(0, 500, 0);
        Hands.transform.localPosition = HandsStartPos - new Vector3(0, 500, 0);

        Eyes.alpha = 0;
    }

    IEnumerator _Animate()
    {
        IsAnimating = true;

        for (int cycle = 0; cycle < 10; cycle++)
        {

            // Each cycle runs as follows: the hands rise (0.5 s); the body rises (0.25 s, then a
            // 0.6 s wait); the eyes blink five times (0.1 s on, 0.5 s off, 3 s in total); the body
            // and hands sink; then come 20 waits of 0.25 s. One cycle takes 0.5+0.6+3+0.25+5 =
            // 9.35 s, so ten cycles take about 93.5 s.
            TweenPosition.Begin(Hands.gameObject, 0.5f, HandsStartPos);
            
            yield return new WaitForSeconds(0.5f);
            
            if (!IsActive)
            {
                IsAnimating = false;
                yield break;
            }

            TweenPosition.Begin(Core.gameObject, 0.25f, CoreStartPos);

            yield return new WaitForSeconds(0.6f);
            if (!IsActive)
            {
                IsAnimating = false;
                yield break;
            }

            for (int i = 0; i < 5; i++)
            {
                Eyes.alpha = 1;

                yield return new WaitForSeconds(0.1f);
                if (!IsActive)
                {
                    IsAnimating = false;
                    yield break;
                }

                Eyes.alpha = 0;

                yield return new WaitForSeconds(0.5f);
                if (!IsActive)
                {
                    IsAnimating = false;
                    yield break;
                }
            }

            // The sink target is measured from the current position, 500 units below wherever the
            // part is at that moment, not from the stored start position.
            TweenPosition.Begin(Core.gameObject, 0.5f, Core.transform.localPosition - new Vector3(0, 500, 0));

            yield return new WaitForSeconds(0.25f);
            if (!IsActive)
            {
                IsAnimating = false;
                yield break;
            }


            TweenPosition.Begin(Hands.gameObject, 0.5f, Hands.transform.localPosition - new Vector3(0, 500, 0));
            for (int i = 0; i < 20; i++)
            {
                yield return new WaitForSeconds(0.25f);
                if (!IsActive)
                {
                    IsAnimating = false;
                    yield break;
                }
            }
        }

        IsAnimating = false;
    }
    public UISprite Core;
    public UISprite Hands;
    public UISprite Eyes;
    Vector3 CoreStartPos;
    Vector3 HandsStartPos;
    public bool IsActive;
    public bool IsAnimating;
}
