/*
 * Animates a security-camera overlay: the warning text pulses through an iTween value tween that
 * calls SetAlpha, while the record dot and its text blink on and off once per second in Update.
 */
using UnityEngine;
using System.Collections;

public class MinimapSecurityCam : MonoBehaviour
{
    public UISprite RecordDot;
    public UISprite RecordText;
    public UISprite WarningText;
    bool dotIsOn;
    float timer;

    // Use this for initialization
    void Start()
    {
        Hashtable args = new Hashtable();
        args.Add("from", 1f);
        args.Add("to", 0.2f);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("onupdate", "SetAlpha");
        args.Add("looptype", iTween.LoopType.pingPong);
        // The tween loops back and forth between 1 and 0.2 and passes each value to SetAlpha by
        // method name.
        iTween.ValueTo(gameObject, args);
    }

    // Update is called once per frame
    void Update()
    {
        if (timer >= 0f)
            timer -= Time.deltaTime;
        // The timer starts at zero, so the first frame switches the dot and text on, then they
        // toggle every second.
        if (timer < 0f)
        {
            if (dotIsOn) 
            {
                RecordDot.alpha = 0f;
                RecordText.alpha = 0f;
            }
            else 
            {
                RecordDot.alpha = 1f;
                RecordText.alpha = 1f;
            }
            timer = 1f;
            dotIsOn = !dotIsOn;
        }
    }

    public void SetAlpha(float a)
    {
        WarningText.alpha = a;
    }
}
