/*
 * Provides a persistent loading overlay that covers scene changes with a dimmed background, a
 * spinner, a logo and a random hint. LoadScene plays the covering animation, which is skipped on
 * the first run, stores the target in SceneForwarder.NewLevel and loads the "Empty" scene.
 * Managers in the next scene then call Dismiss to play the reveal animation. isActive keeps the
 * two animations from overlapping, since each coroutine polls every 0.1 s until the other
 * finishes. IsLoading blocks new LoadScene calls from the start of a load until a Dismiss
 * completes.
 */
using UnityEngine;
using System.Collections;

public class SceneLoader : MonoBehaviour
{
    public Transform BG;
    public Transform Spinner;
    public Transform LogoSpriteTransform;
    public UISprite LogoSprite;
    public Transform LogoTextSprite;
    public UILabel HintLabel;
    public Transform HintContainer;

    public string[] Hints;
    
    public bool IsLoading;
    bool isActive = false;
    bool sceneIsHidden = true;
    bool firstRun = true;

    // Use this for initialization
    void Start()
    {
        // The overlay survives scene loads; the scene managers find this same instance by the
        // object name "SceneLoader".
        DontDestroyOnLoad(this);
        iTween.Defaults.easeType = iTween.EaseType.linear;
        iTween.RotateBy(Spinner.gameObject, iTween.Hash("amount", new Vector3(0.0f, 0.0f, 1.0f), "time", 8.0f, "looptype", iTween.LoopType.loop));
        // On this first call, firstRun skips the covering animation, and sceneIsHidden already
        // starts as true.
        LoadScene("Menu");
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns 0 without animating when the scene is not covered, such as on a second call.
    /// Otherwise it starts the reveal and returns 1.75 s, which is longer than the 1.5 s of waits
    /// inside _Dismiss.
    /// </summary>
    public float Dismiss()
    {
        if (!sceneIsHidden)
        {
            return 0.0f;
        }

        StartCoroutine(_Dismiss());
        return 1.75f;
    }

    IEnumerator _Dismiss()
    {
        // Waits for any running cover animation to finish before the reveal starts.
        while (isActive)
        {
            yield return new WaitForSeconds(0.1f);
        }

        isActive = true;

        TweenPosition.Begin(HintContainer.gameObject, 0.5f, 
            new Vector3(HintContainer.transform.localPosition.x, 0, HintContainer.transform.localPosition.z));
        
        TweenScale.Begin(LogoSpriteTransform.gameObject, 0.5f, new Vector3(1.5f, 1.5f, 1.5f));

		TweenPosition.Begin(LogoTextSprite.gameObject, 0.5f,
            new Vector3(LogoTextSprite.transform.localPosition.x, 250.0f, LogoTextSprite.transform.localPosition.z));
        
        yield return new WaitForSeconds(0.5f);

        iTween.RotateBy(LogoSpriteTransform.gameObject, iTween.Hash("amount", new Vector3(0.0f, 0.0f, 0.5f), "time", 0.6f, "looptype", iTween.LoopType.none));
        TweenScale.Begin(LogoSpriteTransform.gameObject, 0.5f, new Vector3(0f, 0f, 0f));

        yield return new WaitForSeconds(0.5f);

        TweenScale.Begin(BG.gameObject, 0.2f, new Vector3(0.0f, 0.0f, 0.0f));
        TweenScale.Begin(Spinner.gameObject, 0.1f, new Vector3(1.0f, 0.0f, 0.0f));
        

        yield return new WaitForSeconds(0.5f);

        // The spinner is zeroed outright after its tween to (1, 0, 0).
        Spinner.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        sceneIsHidden = false;
        isActive = false;
        // IsLoading is cleared only here, so LoadScene stays blocked until the next scene has been
        // dismissed.
        IsLoading = false;
    }

    public void LoadScene(string scene)
    {
        // Requests made while a load is in progress are dropped, not queued.
        if (IsLoading)
        {
            return;
        }
        StartCoroutine(_LoadScene(scene));
    }

    IEnumerator _LoadScene(string scene)
    {
        while (isActive)
        {
            yield return new WaitForSeconds(0.1f);
        }

        isActive = true;
        IsLoading = true;

        yield return 0;

        if (!firstRun)
        {
            // Wait for the scene to dim first.
            TweenScale.Begin(BG.gameObject, 0.2f, new Vector3(1.0f, 1.0f, 1.0f));
            yield return new WaitForSeconds(0.2f);

            // Spin the loader in
            Spinner.localScale = new Vector3(1.0f, 0.0f, 0.0f);
		
            TweenScale.Begin(Spinner.gameObject, 0.2f, new Vector3(1.0f, 1.0f, 1.0f));
            yield return new WaitForSeconds(0.2f);

            // Spin in the logo
            iTween.RotateBy(LogoSpriteTransform.gameObject, iTween.Hash("amount", new Vector3(0.0f, 0.0f, -0.5f), 
                "time", 0.5f, "looptype", iTween.LoopType.none));
            
            TweenScale.Begin(LogoSpriteTransform.gameObject, 0.5f, new Vector3(1f, 1f, 1f));
            TweenAlpha.Begin(LogoSprite.gameObject, 0.5f, 1.0f);
            
            yield return new WaitForSeconds(0.5f);          

            TweenScale.Begin(LogoSpriteTransform.gameObject, 0.3f, new Vector3(1.0f, 1.0f, 1.0f));
                            
            // Random.Range with ints excludes the upper bound, so any hint can be picked; Hints
            // must not be empty.
            HintLabel.text = Hints[Random.Range(0, Hints.Length)];
            TweenPosition.Begin(HintContainer.gameObject, 0.5f, 
                new Vector3(HintContainer.transform.localPosition.x, 250, HintContainer.transform.localPosition.z));
            
            TweenPosition.Begin(LogoTextSprite.gameObject, 0.5f, new Vector3(LogoTextSprite.transform.localPosition.x, 0.0f, LogoTextSprite.transform.localPosition.z)); 

            yield return new WaitForSeconds(0.5f);
        }

        // Set before the load so the Dismiss call from the next scene plays the reveal.
        sceneIsHidden = true;
        // SceneForwarder reads this static when it loads the target scene.
        SceneForwarder.NewLevel = scene;
        Application.LoadLevel("Empty");

        firstRun = false;
        // Releasing isActive lets a pending _Dismiss proceed.
        isActive = false;
    }
}
