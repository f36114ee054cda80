/*
 * Builds the campaign-select menu from the active save. Each campaign button is marked locked or
 * unlocked from the highest level reached, the info panels fill in their counts, and the drag grid
 * is moved to the current campaign. When the save has reached a campaign it has not yet recorded,
 * that button is first drawn locked. A coroutine then records and saves the campaign, waits out
 * the show delay, springs the panel back and plays the unlock animation. Hide fades the overlay
 * out and springs the panel to its origin after half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CampaignSelectScreen : MenuScreen {
    public CampaignSelectScreen_CampaignButton[] CampaignButtons;

    public UIDraggablePanel DragPanel;
    public UIGrid DragGrid;
    public UICenterOnChild DragGridCenter;

    public UILabel MarbleLabel;
    public UILabel MegaMarbleLabel;

    public CampaignSelectScreen_CampaignButton_InfoPanel[] InfoPanels;

    public UISprite Overlay;

    public override float Show(GameSaveContainer gameSaveContainer) {
        string currentCampaign = gameSaveContainer.ActiveSave().CurrentCampaign;
        int lastLevelUnlocked = gameSaveContainer.ActiveSave().LastLevelUnlocked;

        // Integer division gives the index of the highest campaign reached. For example, with 10
        // levels per campaign, LastLevelUnlocked 25 gives campaign 2.
        int maxCampaign = lastLevelUnlocked / GameSave.LevelsPerCampaign;

        int campaignUnlocked = -1;  // No campaign to unlock

        for (int i = 0; i < CampaignButtons.Length; i++) {
            // Campaigns are stored in the save by their index as a string. Only the highest
            // reached campaign can be newly unlocked, and only while the save lacks it. Once it is
            // recorded, later calls take the else branch and show it unlocked without animation.
            if (i == maxCampaign && !gameSaveContainer.ActiveSave().HasCampaign(i + "")) {
                campaignUnlocked = i;
                CampaignButtons[i].Initialize(false, i + "", false);  // Locked until the unlock animation plays
            }
            else {
                CampaignButtons[i].Initialize(i <= maxCampaign, i + "", false);
            }
        }

        for (int i = 0; i < InfoPanels.Length; i++) {
            InfoPanels[i].Initialize(gameSaveContainer);
        }

        // int.Parse throws if CurrentCampaign is not an integer string.
        int currentCampaignIndex = int.Parse(currentCampaign);

        // Shifts the grid left by one cell per index so the current campaign sits at the origin.
        // For example, index 2 with cellWidth 300 gives x = -600.
        DragGrid.transform.localPosition = new Vector3(currentCampaignIndex * -DragGrid.cellWidth, 0.0f, 0.0f);

        // Lets the centering component snap to the nearest child after the position was set
        // directly.
        DragGridCenter.Recenter();

        float delay = base.Show(gameSaveContainer);

        // campaignUnlocked stays -1 when no new campaign was found, so no unlock animation runs.
        if (campaignUnlocked >= 0) {
            StartCoroutine(_AnimateUnlock(gameSaveContainer, campaignUnlocked, delay));
        }

        MarbleLabel.text = "" + gameSaveContainer.ActiveSave().Marbles;
        MegaMarbleLabel.text = "" + gameSaveContainer.ActiveSave().MegaMarbles;

        // The overlay fades in over half a second, and Hide fades it back out.
        TweenAlpha.Begin(Overlay.gameObject, 0.5f, 1.0f);

        return delay;
    }

    public override float Hide() {
        TweenAlpha.Begin(Overlay.gameObject, 0.5f, 0.0f);
        StartCoroutine(_Reset());
        return base.Hide();
    }

    IEnumerator _AnimateUnlock(GameSaveContainer gameSaveContainer, int campaign, float delay) {
        // The campaign is saved before any wait, so later Show calls treat it as unlocked even if
        // the animation step below is never reached.
        gameSaveContainer.ActiveSave().AddCampaign("" + campaign);
        gameSaveContainer.Save();

        yield return new WaitForSeconds(delay);

        // _Reset waits half a second and then springs the panel. The one-second wait below lets
        // that settle before the button animates.
        StartCoroutine(_Reset());

        yield return new WaitForSeconds(1.0f);  // Reset takes .5 seconds, so this overlaps a bit

        CampaignButtons[campaign].Initialize(true, "" + campaign, true);  // Animate
    }

    IEnumerator _Reset() {
        // The spring starts only after this delay, so it runs once the screen has moved away or
        // settled.
        yield return new WaitForSeconds(0.5f);  // Wait for panel to be tucked away

        // Springs the draggable panel back to its local origin with strength 6.
        SpringPanel.Begin(DragPanel.gameObject, Vector3.zero, 6.0f);
    }
}
