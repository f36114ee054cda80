/*
 * Fills one store product button. Initialize maps a product code to a bag sprite and a currency
 * icon, writes the cost, title and info texts, and hands the code to the click handler so a later
 * click can buy it. UpdateCost and UpdateInfoLabel change the texts afterwards. PurchaseComplete
 * plays a delayed particle burst and sounds on this button.
 */
using UnityEngine;
using System.Collections;

public class StoreScreen_ItemButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    public UISprite ItemSprite;
    public UISprite ItemTypeSprite;
    public UILabel TitleLabel;
    public UILabel InfoLabel;
    public UILabel CostLabel;
    public StoreScreen_ItemButtonHandler ButtonHandler;
    public string ProductID = string.Empty;
    
    public void Initialize(string itemCode, string cost, string displayName, string infoText)
    {
        // The handler and ProductID keep the code in its given case. Only the local copy is
        // upper-cased, so the matching below ignores case; for example, "marbles_small_mac" picks
        // the small marble bag.
        ButtonHandler.ItemCode = itemCode;
        ProductID = itemCode;
        itemCode = itemCode.ToUpper();
        // Each size has a plain code and a _MAC code that share one sprite. A code matching none
        // of them leaves both sprites as they were.
        if (itemCode == "MARBLES_LARGE" || itemCode == "MARBLES_LARGE_MAC")
        {
            ItemSprite.spriteName = "store_bag_l_marble";
            ItemTypeSprite.spriteName = "Marbles";
        }
        else if (itemCode == "MARBLES_MEDIUM" || itemCode == "MARBLES_MEDIUM_MAC")
        {
            ItemSprite.spriteName = "store_bag_m_marble";
            ItemTypeSprite.spriteName = "Marbles";
        }
        else if (itemCode == "MARBLES_SMALL" || itemCode == "MARBLES_SMALL_MAC" )
        {
            ItemSprite.spriteName = "store_bag_s_marble";
            ItemTypeSprite.spriteName = "Marbles";
        }
        else if (itemCode == "MEGAMARBLES_LARGE" || itemCode == "MEGAMARBLES_LARGE_MAC")
        {
            ItemSprite.spriteName = "store_bag_l_megamarble";
            ItemTypeSprite.spriteName = "MegaMarbles";
        }
        else if (itemCode == "MEGAMARBLES_MEDIUM" || itemCode == "MEGAMARBLES_MEDIUM_MAC")
        {
            ItemSprite.spriteName = "store_bag_m_megamarble";
            ItemTypeSprite.spriteName = "MegaMarbles";
        }
        else if (itemCode == "MEGAMARBLES_SMALL" || itemCode == "MEGAMARBLES_SMALL_MAC")
        {
            ItemSprite.spriteName = "store_bag_s_megamarble";
            ItemTypeSprite.spriteName = "MegaMarbles";
        }
        
        // Resizes each sprite to its atlas size after its sprite name may have changed.
        ItemSprite.MakePixelPerfect();
        ItemTypeSprite.MakePixelPerfect();
        
        CostLabel.text = cost;
        TitleLabel.text = displayName;
        InfoLabel.text = infoText;
    }

    public void UpdateCost(string cost)
    {
        // Concatenating with string.Empty turns a null argument into an empty label rather than
        // null.
        CostLabel.text = string.Empty + cost;
    }

    public void UpdateInfoLabel(string infoText)
    {
        InfoLabel.text = string.Empty + infoText;
    }

    /// <summary>
    /// This is called when an item has been purchased,
    /// allowing us to do a cool animation/fireworks.
    /// </summary>
    public void PurchaseComplete()
    {
        StartCoroutine(_PurchaseComplete());
    }

    IEnumerator _PurchaseComplete()
    {
        // Waits half a second, then spawns the particle prefab at this button's world position
        // plus the configured offset.
        yield return new WaitForSeconds(0.5f);
        Vector3 pos = transform.position + explosionParticleSystemPosition;
        Debug.Log("pos: " + pos);
        GameObject.Instantiate(explosionParticleSystem, pos, Quaternion.identity);

        AudioController.Play("Fireworks");
        AudioController.Play("PartyHorn");
    }
    public ParticleSystem explosionParticleSystem;
    public Vector3 explosionParticleSystemPosition;
}
