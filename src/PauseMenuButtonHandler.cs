/*
 * Sends its Tag to PausePanel.ButtonHit on click and plays a click sound.
 */
using UnityEngine;

public class PauseMenuButtonHandler : MonoBehaviour
{
    public string Tag;
    public PausePanel PausePanel;

    void OnClick()
    {
        
        PausePanel.ButtonHit(Tag);
        AudioController.Play("Click");
    }
}
