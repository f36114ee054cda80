/*
 * Fills one campaign's info panel with its days-won and medals-won counts, read from the active
 * save by this component's Campaign string.
 */
using UnityEngine;

public class CampaignSelectScreen_CampaignButton_InfoPanel : MonoBehaviour
{
    public string Campaign;

    public UILabel MedalsLabel;
    public UILabel DaysLabel;

    public void Initialize(GameSaveContainer gameSaveContainer) {
        int medalsWon = gameSaveContainer.ActiveSave().GetTotalMedalsWonForCampaign(Campaign);
        int daysWon = gameSaveContainer.ActiveSave().GetTotalDaysWonForCampaign(Campaign);

        // The denominators are fixed, and 84 is 3 × 28.
        DaysLabel.text = daysWon + "/28";
        MedalsLabel.text = medalsWon + "/84";
    }
}
