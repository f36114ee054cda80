/*
 * A story panel that slides 3 units left when shown and 3 more when hidden, using iTween. Each
 * call returns how long the caller should wait.
 */
using UnityEngine;
using System.Collections;

public class StoryPanel : MonoBehaviour
{
	public float PanelMoveDelay;

    public float PanelMoveTime;

    public float ShowTime;

    public float HideTime;

	// Use this for initialization
	void Start () 
    {	
        AudioController.PlayMusic("MenuMusic");
	}

    public float Show()
    {
        // MoveBy moves relative to the current place. Show then Hide moves the panel -6 in x in
        // all. Show eases in after PanelMoveDelay, and Hide eases out with no delay.
        Hashtable tweenArgs = new Hashtable();
        tweenArgs.Add("x", -3f);
        tweenArgs.Add("time", PanelMoveTime);
		tweenArgs.Add("delay", PanelMoveDelay);
		tweenArgs.Add("easetype", iTween.EaseType.easeInCubic);

        iTween.MoveBy(this.transform.gameObject, tweenArgs);
        
		return ShowTime;
    }

    public float Hide()
    {
        Hashtable tweenArgs = new Hashtable();
        tweenArgs.Add("x", -3f);
        tweenArgs.Add("time", PanelMoveTime);
		tweenArgs.Add("easetype", iTween.EaseType.easeOutCubic);

        iTween.MoveBy(this.transform.gameObject, tweenArgs);

		return HideTime;
    }
}
