/*
 * Runs an in-game store screen that sells marble and mega-marble packs through Google Play in-app
 * billing. Show fills the balance labels and sets up six item buttons. It then creates an
 * IAPManager and starts billing, which leads to an inventory query that loads prices and consumes
 * any purchases still pending. A tap starts a purchase. Each completed purchase is consumed, and
 * only the consume handler adds the pack's contents to the active save and animates the labels.
 * Each stage subscribes its handlers to static GoogleIABManager events just before its call, and
 * the success and failure handlers both unsubscribe them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreScreen : MenuScreen, IModalDialogUser {
  public StoreScreen_ItemButton[] ItemButtons;
  public UIDraggablePanel DragPanel;
  public UIGrid DragGrid;
  public MenuItemAnimator BusyPopup;
  public UILabel MarbleLabel;
  public UILabel MegaMarbleLabel;
  public StoreScreen_Salesman Salesman;

  /// <summary>
  /// Set in Show and read later by the label coroutine and the consume handler, so Show must run
  /// before either of them.
  /// </summary>
  private GameSaveContainer gameSaveContainer;
  /// <summary>
  /// Recreated on every Show. It holds the product prices and the IsUpToDate flag that gates
  /// BuyButtonHit.
  /// </summary>
  private IAPManager iapManager;

  //Modal dialog software boilerplate
  private bool displayDialog = false;
  private bool dialogIsShowing = false;
  private string displayDialogText = string.Empty;
  /// <summary>
  /// Dialog button selections are ignored.
  /// </summary>
  void IModalDialogUser.ModalSelectedButton1(string id) { }
  void IModalDialogUser.ModalSelectedButton2(string id) { }
  void IModalDialogUser.ModalSelectedButton3(string id) { }

  //Screen life cycle
  public override float Show(GameSaveContainer gameSaveContainer) {
    this.gameSaveContainer = gameSaveContainer;

    float showDuration = base.Show(gameSaveContainer);

    //Fix marble labels
    MarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().Marbles;
    MegaMarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().MegaMarbles;

    //Configure store items
    ItemButtons[0].Initialize("megamarbles_small", "BUY", "SMALL POUCH OF MEGA MARBLES", "100");
    ItemButtons[1].Initialize("megamarbles_medium", "BUY", "BIG BAG OF MEGA MARBLES", "500");
    ItemButtons[2].Initialize("megamarbles_large", "BUY", "HUGE SACK OF MEGA MARBLES", "2500");
    ItemButtons[3].Initialize("marbles_small", "BUY", "SMALL POUCH OF MARBLES", "10000");
    ItemButtons[4].Initialize("marbles_medium", "BUY", "BIG BAG OF MARBLES", "50000");
    ItemButtons[5].Initialize("marbles_large", "BUY", "HUGE SACK OF MARBLES", "250000");

    //Show and start salesman
    Salesman.Activate();
    // With animated false, the coroutine only writes the balances again and ends without yielding.
    StartCoroutine(_UpdateMarbleLabels(false));

    //Initialize IAP
    iapManager = new IAPManager();
    iapManager.Initialize();
           
    //Add event handlers
    GoogleIABManager.billingSupportedEvent += android_billing_supported;
    GoogleIABManager.billingNotSupportedEvent += android_billing_notsupported;

	  //Provide key
    GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

    return showDuration;
  }
  public override float Hide() {
    Salesman.Deactivate();
    // Springs the scroll panel back to its origin with strength 6, so the list starts at the top
    // next time.
    SpringPanel.Begin(DragPanel.gameObject, new Vector3(0,0,0), 6f);
    return base.Hide();
  }

  //Event handler
  public void BuyButtonHit(string ItemCode) {

    //Prevent more taps
    if (IsBusy) {
      return;
    }

    //Check currancy data
    if (!iapManager.IsUpToDate) {
      EtceteraAndroid.showAlert("Please wait...", "Still waiting for updated store information.", "Ok");
      return;
    }

    //Purchase
    Debug.Log("Attempted to buy item " + ItemCode);
    // Attached for each purchase. Both purchase handlers detach both, so they do not pile up
    // across purchases.
    GoogleIABManager.purchaseSucceededEvent += android_purchase_succeeded;
    GoogleIABManager.purchaseFailedEvent += android_purchase_failed;
    BusyPopup.Show();
    GoogleIAB.purchaseProduct(ItemCode);
    IsBusy = true;
  }

  //Coroutines
  IEnumerator _UpdateMarbleLabels(bool animated) {

    if (!animated) {
      MarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().Marbles;
      MegaMarbleLabel.text = string.Empty + gameSaveContainer.ActiveSave().MegaMarbles;
    } else {

      int marbles = gameSaveContainer.ActiveSave().Marbles;
      int megaMarbles = gameSaveContainer.ActiveSave().MegaMarbles;
      int count = 0;

      // Starts from whatever the label shows. int.Parse needs plain integer text, which Show and
      // the earlier passes write.
      int marblesTemp = int.Parse(MarbleLabel.text);
      while (marblesTemp < marbles) {
        count++;
        // Caps the animation at 20 steps. Example: a 10000-marble gain adds 2000 over 20 steps,
        // and step 21 jumps straight to the target.
        if (count > 20) {
          marblesTemp = marbles;
        } else {
          marblesTemp = marblesTemp + 100;
        }        
        if (marblesTemp > marbles) {
          marblesTemp = marbles;
        }
        MarbleLabel.text = string.Empty + marblesTemp;
        yield return new WaitForSeconds(0.02f);
        if (count == 1 || count % 10 == 0) {
          AudioController.Play("LootConsume");
        }
      }

      count = 0;
      // Mega marbles rise by one per step, under the same 20-step cap.
      int megaMarblesTemp = int.Parse(MegaMarbleLabel.text);
      while (megaMarblesTemp < megaMarbles) {
        count++;
        if (count > 20) {
          megaMarblesTemp = megaMarbles;
        } else {
          megaMarblesTemp++;
        }  
        if (megaMarblesTemp > megaMarbles) {
          megaMarblesTemp = megaMarbles;
        }
        MegaMarbleLabel.text = string.Empty + megaMarblesTemp;
        yield return new WaitForSeconds(0.02f);
        if (count == 1 || count % 10 == 0) {
          AudioController.Play("LootConsume");
        }
      }

    }

  }


  //IAP
  public void android_billing_supported() {
    GoogleIABManager.billingSupportedEvent -= android_billing_supported;
    GoogleIABManager.billingNotSupportedEvent -= android_billing_notsupported;
    GoogleIABManager.queryInventorySucceededEvent += android_queryinventory_succeeded;
    GoogleIABManager.queryInventoryFailedEvent += android_queryinventory_failed;
    // Asks Google Play for details on every product the manager knows about.
    GoogleIAB.queryInventory(iapManager.GetProductIDs());
  }   
  public void android_billing_notsupported(string message) {
    GoogleIABManager.billingSupportedEvent -= android_billing_supported;
    GoogleIABManager.billingNotSupportedEvent -= android_billing_notsupported;
    EtceteraAndroid.showAlert(
                              "In app purchases not supported",
                              "If you would like to make purchases in this game, please edit your settings to allow in-app purchases",
                              "Ok");
  }  
  public void android_queryinventory_succeeded(List<GooglePurchase> purchaseList, List<GoogleSkuInfo> skuInfoList) {
    GoogleIABManager.queryInventorySucceededEvent -= android_queryinventory_succeeded;
    GoogleIABManager.queryInventoryFailedEvent -= android_queryinventory_failed;

    //Update IAP items
    foreach (var product in skuInfoList) {
      // Stores each returned price by its product ID. Products missing from the reply keep
      // whatever cost the manager already had.
      iapManager.SetIAPCost(product.productId, product.price);
    }
    // Set before the buttons are refreshed, so purchases are allowed from here on.
    iapManager.IsUpToDate = true;

    //Update buttons
    foreach (var item in ItemButtons) {
      item.UpdateCost(iapManager.GetIAPCost(item.ProductID));
      item.UpdateInfoLabel(iapManager.GetIAPValue(item.ProductID));
    }

    //Close busy popup
    BusyPopup.Hide();
    IsBusy = false;

    //Consume pending purchases
    if (purchaseList.Count > 0) {
      string[] productIds = new string[purchaseList.Count];
      for (int i = 0; i < purchaseList.Count; i++) {
        productIds[i] = purchaseList[i].productId;
        GoogleIABManager.consumePurchaseSucceededEvent += android_consume_succeeded;
        GoogleIABManager.consumePurchaseFailedEvent += android_consume_failed;
      }
      GoogleIAB.consumeProducts(productIds);
    }

  }   
  public void android_queryinventory_failed(string message) {
    GoogleIABManager.queryInventorySucceededEvent -= android_queryinventory_succeeded;
    GoogleIABManager.queryInventoryFailedEvent -= android_queryinventory_failed;   
    EtceteraAndroid.showAlert("Failed to communicate with Google Play", "Could not retrieve list of in-app purchases!", "Ok");
    BusyPopup.Hide();
    IsBusy = false;
  }
  public void android_purchase_succeeded(GooglePurchase purchase) {
    GoogleIABManager.purchaseSucceededEvent -= android_purchase_succeeded;
    GoogleIABManager.purchaseFailedEvent -= android_purchase_failed;

    GoogleIABManager.consumePurchaseSucceededEvent += android_consume_succeeded;
    GoogleIABManager.consumePurchaseFailedEvent += android_consume_failed;
    // The player is credited later, in the consume handler, not here.
    GoogleIAB.consumeProduct(purchase.productId);

    BusyPopup.Hide();
    IsBusy = false;

    // Saved at once so the flag survives even if the app closes before the consume result arrives.
    PlayerPrefs.SetString("DidPurchaseIAP", "true");
    PlayerPrefs.Save();
  }

  public void android_purchase_failed(string message) {
    GoogleIABManager.purchaseSucceededEvent -= android_purchase_succeeded;
    GoogleIABManager.purchaseFailedEvent -= android_purchase_failed;
    EtceteraAndroid.showAlert("In-app purchase failed", "Failed to purchase an in-app purchase!\n" + message, "Ok");
    BusyPopup.Hide();
    IsBusy = false;
  }
  /// <summary>
  /// A consume result that follows a purchase or the inventory reconciliation ends up here.
  /// </summary>
  public void android_consume_succeeded(GooglePurchase purchase) {
    GoogleIABManager.consumePurchaseFailedEvent -= android_consume_failed;
    GoogleIABManager.consumePurchaseSucceededEvent -= android_consume_succeeded;
    // This is null when the product ID is not one the manager knows. In that case nothing is
    // credited and an alert is shown instead.
    IAPManager._IAP iap = iapManager.GetIAP(purchase.productId);
    if (iap != null) {
      gameSaveContainer.ActiveSave().Marbles = gameSaveContainer.ActiveSave().Marbles + iap.Marbles;
      gameSaveContainer.ActiveSave().MegaMarbles = gameSaveContainer.ActiveSave().MegaMarbles + iap.MegaMarbles;
      // The save is written before the animation, so the coroutine reads the new totals.
      gameSaveContainer.Save();
      // Animates upward from the values the labels already show to the new totals.
      StartCoroutine(_UpdateMarbleLabels(true));
    } else {
      EtceteraAndroid.showAlert("In-app purchase consumption failed", "Failed to consume an in-app purchase! Unknown IAP type.", "Ok");
    }
  }
  public void android_consume_failed(string message) {
    GoogleIABManager.consumePurchaseFailedEvent -= android_consume_failed;
    GoogleIABManager.consumePurchaseSucceededEvent -= android_consume_succeeded;
    EtceteraAndroid.showAlert("In-app purchase consumption failed", "Failed to consume an in-app purchase!\n" + message, "Ok"); 
  }

}
