/*
 * Runs the upgrade menu. On Show it builds a row of category item buttons from the active save,
 * and picking one rebuilds the upgrade button row and the matching info panel. Buying takes the
 * currency, records the upgrade, saves, and rebuilds both rows. In-app purchases go through Google
 * Play billing events: each handler subscribes just before its call, and both the success and
 * failure callbacks unsubscribe. An inventory query fills in product prices, and consuming a
 * purchase credits marbles. The current and last selection fields decide whether the upgrade row
 * slides away or keeps its scroll, and Show needs Start to have run first because Start loads
 * _upgrades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeScreen : MenuScreen, IModalDialogUser {
	public UpgradeScreen_InfoPanel_Generic GenericInfoPanel;
	public UpgradeScreen_InfoPanel_Unit UnitInfoPanel;
	public UpgradeScreen_InfoPanel_Castle CastleInfoPanel;
	public UILabel MarbleLabel;
	public UILabel MegaMarbleLabel;
	
	/// <summary>
	/// Category buttons in the left row. InitializeItemButtons replaces the whole array and
	/// destroys the previous instances one frame later.
	/// </summary>
	public UpgradeScreen_ItemButton[] ItemButtons;
	/// <summary>
	/// Buttons in the upgrade row. _BuyConfirmed nulls a bought button's slot, so the next rebuild
	/// in _UpdateDisplay skips destroying it while its purchase animation plays.
	/// </summary>
	public UpgradeScreen_UpgradeButton[] UpgradeButtons;
	public UIDraggablePanel ItemButtonPanel;
	public UIDraggablePanel UpgradeButtonPanel;
	public UIGrid ItemButtonGrid;
	public UIGrid UpgradeButtonGrid;
	public UpgradeScreen_ItemButton ItemButtonPrefab;
	public UpgradeScreen_UpgradeButton UpgradeButtonPrefab;
	public UpgradeScreen_Popup Popup;
	public UpgradeScreen_StorePopup StorePopup;
	public MenuItemAnimator BusyPopup;
	public Transform TutorialPopup;
	public MenuItemAnimator BackButton;
	public MenuItemAnimator StoreButton;
	public UISprite Overlay;
	
	private GameSaveContainer gameSaveContainer;
	private Upgrades _upgrades;
	/// <summary>
	/// The current selection is what ItemButtonHit last chose. The last selection is what
	/// _UpdateDisplay last drew. When the two differ, the row slides out and restarts at its origin
	/// instead of keeping its scroll position.
	/// </summary>
	private GroundUnitType currentGroundUnitType = GroundUnitType.None;
	private SpecialAttackType currentSpecialAttackType = SpecialAttackType.None;
	private UpgradeScreen_ItemButtonType currentItemButtonType;
	private GroundUnitType lastGroundUnitType = GroundUnitType.None;
	private SpecialAttackType lastSpecialAttackType = SpecialAttackType.None;
	private UpgradeScreen_ItemButtonType lastItemButtonType;
	private IAPManager iapManager;
	
	/// <summary>
	/// buttonDelay counts down in Update, and ButtonsActive reads false while it is above zero.
	/// Writing false gives a 0.2 s lockout through ButtonsActive or 1 s through ButtonsActiveLong.
	/// These fields are static, so every instance shares them.
	/// </summary>
	private static float buttonDelayTime = 0.2f;
	private static float buttonDelayTimeLong = 1f;
	private static float buttonDelay = 0f;
	
	/// <summary>
	/// Static, so every UpgradeScreen instance shares these popup flags.
	/// </summary>
	private static bool popupIsActive = false;
	private static bool storePopupIsActive = false;
	
	private bool displayDialog = false;
	private bool dialogIsShowing = false;
	private string displayDialogText = string.Empty;
	
	void IModalDialogUser.ModalSelectedButton1(string id) {
	}
	
	void IModalDialogUser.ModalSelectedButton2(string id) {
		
	}
	
	void IModalDialogUser.ModalSelectedButton3(string id) {
		
	}
	
	/// <summary>
	/// The setter hides Back and Store while a popup is open and shows them again when the flag is
	/// cleared. It does not look at StorePopupIsActive.
	/// </summary>
	public bool PopupIsActive { 
		get { 
			return popupIsActive; 
		}
		set {
			Debug.Log("Setting PopupIsActive to " + value);
			popupIsActive = value;
			if (popupIsActive) {
				BackButton.Hide();
				StoreButton.Hide();
			} else {
				BackButton.Show();
				StoreButton.Show();
			}
		}
	}
	
	/// <summary>
	/// Drives Back and Store the same way as PopupIsActive, without looking at the other flag.
	/// </summary>
	public bool StorePopupIsActive { 
		get { 
			return storePopupIsActive; 
		}
		set {
			Debug.Log("Setting StorePopupIsActive to " + value);
			storePopupIsActive = value;
			if (storePopupIsActive) {
				BackButton.Hide();
				StoreButton.Hide();
			} else {
				BackButton.Show();
				StoreButton.Show();
			}
		}
	}

	/// <summary>
	/// Reads true once the countdown has run out. Writing true ends any lockout at once, and
	/// writing false starts the short 0.2 s one.
	/// </summary>
	[HideInInspector]
	public static bool ButtonsActive { 
		get { 
			return buttonDelay <= 0;
		}
		set {
			if (value) {
				buttonDelay = 0;
			} else {
				buttonDelay = buttonDelayTime;
			}
		}
	}

	/// <summary>
	/// Uses the same countdown as ButtonsActive and reads the same way. Only the lockout written on
	/// false differs: 1 s.
	/// </summary>
	public static bool ButtonsActiveLong { 
		get { 
			return buttonDelay <= 0;
		}
		set {
			if (value) {
				buttonDelay = 0;
			} else {
				buttonDelay = buttonDelayTimeLong;
			}
		}
	}

	/// <summary>
	/// Loads and instantiates the upgrade catalogue prefab from Resources before the base start, so
	/// _upgrades exists before Show builds buttons from it.
	/// </summary>
	public override void Start() {
		GameObject upgradesObject = (GameObject)GameObject.Instantiate(Resources.Load("Config/Upgrades/Upgrades"));
		_upgrades = upgradesObject.GetComponent<Upgrades>();

		base.Start();
	}

	/// <summary>
	/// buttonDelay keeps falling below zero between lockouts. Only whether it is above zero matters
	/// to the getters.
	/// </summary>
	private void Update() {
		buttonDelay -= Time.deltaTime;
	}

	/// <summary>
	/// Stores the container and starts the item-button coroutine, which runs synchronously up to
	/// its first yield. It then shows the current balances, creates a fresh IAPManager and starts
	/// billing setup. The supported callback leads on to an inventory query that fills in prices.
	/// </summary>
	public override float Show(GameSaveContainer gameSaveContainer) {
		this.gameSaveContainer = gameSaveContainer;
		
		StartCoroutine(InitializeItemButtons(false));
		
		MarbleLabel.text = "" + gameSaveContainer.ActiveSave().Marbles;
		MegaMarbleLabel.text = "" + gameSaveContainer.ActiveSave().MegaMarbles;
		
		// A new IAPManager is made on every Show. Both purchase entry points show a wait alert
		// until a successful inventory query sets IsUpToDate.
		iapManager = new IAPManager();
		iapManager.Initialize();

		// These handlers remove themselves on either outcome, so every Show registers them again.
		GoogleIABManager.billingSupportedEvent += android_billing_supported;
		GoogleIABManager.billingNotSupportedEvent += android_billing_notsupported;
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

		// The tutorial shows only for saves whose last unlocked level is below 3 and that lack the
		// first sword upgrade. The next condition is its exact negation, so Back and Store are
		// shown only when the tutorial is not.
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked < 3 && !gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Player_Sword0")) {
			TutorialPopup.localScale = Vector3.one;
		} else {
			TutorialPopup.localScale = Vector3.zero;
		}
		
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked >= 3 || gameSaveContainer.ActiveSave().HasUpgrade("Upgrade_Player_Sword0")) {
			BackButton.Show();
			StoreButton.Show();
		}
		
		// Fades the overlay to full alpha over half a second. Hide fades it back to zero.
		TweenAlpha.Begin(Overlay.gameObject, 0.5f, 1f);
		
    	return base.Show(gameSaveContainer);
	}
	
	/// <summary>
	/// Closes the item popup if it is open, springs the upgrade row back to its origin, hides Back
	/// and Store, and fades the overlay out before the base hide.
	/// </summary>
	public override float Hide() {
		
		if (PopupIsActive) {
			Popup.Hide();
		}
		
		SpringPanel.Begin(UpgradeButtonPanel.gameObject, Vector3.zero, 20f);
		BackButton.Hide();
		StoreButton.Hide();
		
		TweenAlpha.Begin(Overlay.gameObject, 0.5f, 0f);

		return base.Hide();
	}

	/// <summary>
	/// Saves with level 3 unlocked get Tower, Recruitment (only while locked base-level upgrades
	/// remain), Purchase and Player buttons. After that comes one button per friendly ground unit
	/// whose base-level upgrade is owned or absent. The index i sets each button's position at i *
	/// cellWidth.
	/// </summary>
	private IEnumerator InitializeItemButtons(bool immediate) {
		// Kept so the previous row can be destroyed after one frame, once the new row exists and
		// has a selection.
		UpgradeScreen_ItemButton[] oldItemButtons = ItemButtons;
		ArrayList itemButtonList = new ArrayList();
		int i = 0;
		
		// Unlocks free upgrades for the generic None/None entry before its flags and locked
		// upgrades are queried below.
		_upgrades.UnlockFreeUpgradesFor(GroundUnitType.None, SpecialAttackType.None, gameSaveContainer);
		
		UpgradeScreen_ItemButton newButton;
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked >= 3) {
			newButton = GameObject.Instantiate(ItemButtonPrefab) as UpgradeScreen_ItemButton;
			// Pads single-digit indices with a zero: i = 4 gives ItemButton04 and i = 12 gives
			// ItemButton12.
			newButton.name = "ItemButton" + (i < 10 ? "0" : "") + i;
			newButton.transform.parent = ItemButtonGrid.transform;
			newButton.transform.localPosition = new Vector3(i * ItemButtonGrid.cellWidth, 0, 0);
			// The last argument picks which new-upgrade flag is read: false for Tower and units,
			// true for Recruitment. ItemButtonHit clears the flag the same way.
			bool hasNewUpgrades = gameSaveContainer.ActiveSave().GetNewUpgradeFlag(GroundUnitType.None, SpecialAttackType.None, false);
			newButton.Initialize(GroundUnitType.None, SpecialAttackType.None, UpgradeScreen_ItemButtonType.Tower, "", true, hasNewUpgrades);
			itemButtonList.Add(newButton);
			i++;
		}
		
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked >= 3 && _upgrades.GetLockedBaseLevelUpgrades(gameSaveContainer, true, false).Length > 0) {
			newButton = GameObject.Instantiate(ItemButtonPrefab) as UpgradeScreen_ItemButton;
			newButton.name = "ItemButton" + (i < 10 ? "0" : "") + i;
			newButton.transform.parent = ItemButtonGrid.transform;
			newButton.transform.localPosition = new Vector3(i * ItemButtonGrid.cellWidth, 0, 0);
			bool hasNewUpgrades = gameSaveContainer.ActiveSave().GetNewUpgradeFlag(GroundUnitType.None, SpecialAttackType.None, true);
			newButton.Initialize(GroundUnitType.None, SpecialAttackType.None, UpgradeScreen_ItemButtonType.Recruitment, "", true, hasNewUpgrades);
			itemButtonList.Add(newButton);
			i++;
		}
		
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked >= 3) {
			newButton = GameObject.Instantiate(ItemButtonPrefab) as UpgradeScreen_ItemButton;
			newButton.name = "ItemButton" + (i < 10 ? "0" : "") + i;
			newButton.transform.parent = ItemButtonGrid.transform;
			newButton.transform.localPosition = new Vector3(i * ItemButtonGrid.cellWidth, 0, 0);
			// The Purchase button never shows the new-upgrade marker.
			newButton.Initialize(GroundUnitType.None, SpecialAttackType.None, UpgradeScreen_ItemButtonType.Purchase, "", true, false);
			itemButtonList.Add(newButton);
			i++;
		}
		
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked >= 3) {
			newButton = GameObject.Instantiate(ItemButtonPrefab) as UpgradeScreen_ItemButton;
			newButton.name = "ItemButton" + (i < 10 ? "0" : "") + i;
			newButton.transform.parent = ItemButtonGrid.transform;
			newButton.transform.localPosition = new Vector3(i * ItemButtonGrid.cellWidth, 0, 0);
			bool hasNewUpgrades = gameSaveContainer.ActiveSave().GetNewUpgradeFlag(GroundUnitType.Player, SpecialAttackType.None, false);
			// The button label is the unit's current level taken from the save.
			newButton.Initialize(GroundUnitType.Player, SpecialAttackType.None, UpgradeScreen_ItemButtonType.Unit, "" + gameSaveContainer.ActiveSave().GetGroundUnitLevel(GroundUnitType.Player), true, hasNewUpgrades);
			itemButtonList.Add(newButton);
			i++;
		}
		
		GroundUnitType[] groundUnits = NameHelper.GetFriendlyGroundUnitTypeList();
		foreach(GroundUnitType groundUnitType in groundUnits) {
			// Before level 3 is unlocked, only the player unit is listed.
			if (gameSaveContainer.ActiveSave().LastLevelUnlocked < 3 && groundUnitType != GroundUnitType.Player) {
				continue;
			}

			_upgrades.UnlockFreeUpgradesFor(groundUnitType, SpecialAttackType.None, gameSaveContainer);
			Upgrades.Upgrade u = _upgrades.GetBaseLevelUpgradeFor(groundUnitType, SpecialAttackType.None);
			// A unit is listed only when its base-level upgrade is owned or it has none. Units
			// still missing it are left out of this row.
			if (u == null || gameSaveContainer.ActiveSave().HasUpgrade(u.IDTag)) {
				newButton = GameObject.Instantiate(ItemButtonPrefab) as UpgradeScreen_ItemButton;
				newButton.name = "ItemButton" + (i < 10 ? "0" : "") + i;
				newButton.transform.parent = ItemButtonGrid.transform;
				newButton.transform.localPosition = new Vector3(i * ItemButtonGrid.cellWidth, 0, 0);
				bool hasNewUpgrades = gameSaveContainer.ActiveSave().GetNewUpgradeFlag(groundUnitType, SpecialAttackType.None, false);
				newButton.Initialize(groundUnitType, SpecialAttackType.None, UpgradeScreen_ItemButtonType.Unit, "" + gameSaveContainer.ActiveSave().GetGroundUnitLevel(groundUnitType), true, hasNewUpgrades);
				itemButtonList.Add(newButton);
				i++;
			}
		}
		
		// Copies the ArrayList into the typed array that ItemButtonHit iterates.
		ItemButtons = new UpgradeScreen_ItemButton[itemButtonList.Count];
		for(int j = 0; j < itemButtonList.Count; j++) {
			ItemButtons[j] = (UpgradeScreen_ItemButton)itemButtonList[j];
		}
		
		// Early saves are forced onto the player unit. Otherwise the existing selection is kept,
		// so a rebuild after a purchase stays on the same category.
		if (gameSaveContainer.ActiveSave().LastLevelUnlocked < 3) {
			currentGroundUnitType = GroundUnitType.Player;
			currentSpecialAttackType = SpecialAttackType.None;
			currentItemButtonType = UpgradeScreen_ItemButtonType.Unit;
		}
		
		// Re-selecting highlights the matching new button and redraws the upgrade row.
		ItemButtonHit(currentGroundUnitType, currentSpecialAttackType, currentItemButtonType, immediate);

		// Only non-immediate builds spring the item row back to its start. Immediate rebuilds
		// after a purchase leave the scroll where it is.
		if (immediate) {
			Debug.Log("Immediate");
		} else {
			SpringPanel.Begin(ItemButtonPanel.gameObject, Vector3.zero, 6f);
		}
		
		// The old buttons are destroyed only after a frame has passed, once the new row is in
		// place.
		yield return 0;
		
		foreach(UpgradeScreen_ItemButton button in oldItemButtons) {
			Destroy(button.gameObject);
		}
	}
	
	/// <summary>
	/// Highlights only the button that matches all three keys and records the selection. It then
	/// clears the recruitment/purchase flag for those two types, or the regular flag otherwise. It
	/// saves only when ClearNewUpgradeFlag reports a change, then redraws.
	/// </summary>
	public void ItemButtonHit(GroundUnitType groundUnitType, SpecialAttackType specialAttackType, UpgradeScreen_ItemButtonType itemButtonType, bool immediate) {
		foreach(UpgradeScreen_ItemButton itemButton in ItemButtons) {
			if (itemButton.GroundUnitType == groundUnitType && itemButton.SpecialAttackType == specialAttackType && itemButton.ItemButtonType == itemButtonType) {
				itemButton.SetSelected(true);
			} else {
				itemButton.SetSelected(false);
			}
		}
		
		currentGroundUnitType = groundUnitType;
		currentSpecialAttackType = specialAttackType;
		currentItemButtonType = itemButtonType;
		
		if (gameSaveContainer.ActiveSave().ClearNewUpgradeFlag(currentGroundUnitType, currentSpecialAttackType, (currentItemButtonType == UpgradeScreen_ItemButtonType.Recruitment || currentItemButtonType == UpgradeScreen_ItemButtonType.Purchase))) {
			gameSaveContainer.Save();
		}
		
		StartCoroutine(_UpdateDisplay(immediate));
	}

	/// <summary>
	/// Ignored while busy. The cost type is chosen in order: marbles if MarbleCost &gt; 0, else
	/// mega marbles, else an IAP product ID. For example, MarbleCost 500 against a balance of 300
	/// opens the store popup with both costs.
	/// </summary>
	public void BuyButtonHit(string UpgradeID) {
		if (IsBusy) {
			return;
		}
		
		TutorialPopup.localScale = Vector3.zero;
		
		if (UpgradeID != string.Empty) {
			Upgrades.Upgrade u = _upgrades.GetUpgradeByID(UpgradeID);
			if (u != null) {
				if (u.MarbleCost > 0) {
					if (gameSaveContainer.ActiveSave().Marbles >= u.MarbleCost) {
						BuyConfirmed(u.IDTag, u);
					} else {
						StorePopup.Show(u.MarbleCost, u.MegaMarbleCost, gameSaveContainer, iapManager);
					}
				} else if (u.MegaMarbleCost > 0) {
					if (gameSaveContainer.ActiveSave().MegaMarbles >= u.MegaMarbleCost) {
						BuyConfirmed(u.IDTag, u);
					} else {
						StorePopup.Show(u.MarbleCost, u.MegaMarbleCost, gameSaveContainer, iapManager);
					}
				} else if (u.IAPCost != string.Empty) {
					// An IAP purchase needs prices from a successful inventory query first.
					if (!iapManager.IsUpToDate) {
						EtceteraAndroid.showAlert("Please wait...", "Still waiting for updated store information.", "Ok");
						return;
					}
					
					// Both result handlers remove both subscriptions. IsBusy blocks further taps
					// until one of them runs.
					GoogleIABManager.purchaseSucceededEvent += android_purchase_succeeded;
					GoogleIABManager.purchaseFailedEvent += android_purchase_failed;

					BusyPopup.Show();
					GoogleIAB.purchaseProduct(u.IAPCost);
					IsBusy = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Follows the IAP branch of BuyButtonHit for a currency product. The currency is credited
	/// later, in android_consume_succeeded.
	/// </summary>
	public void BuyCurrencyButtonHit(string productID) {
		if (IsBusy) {
			return;
		}
		if (!iapManager.IsUpToDate) {
			EtceteraAndroid.showAlert("Please wait...", "Still waiting for updated store information.", "Ok");
			return;
		}
		
		Debug.Log("Attempted to buy item " + productID);

		GoogleIABManager.purchaseSucceededEvent += android_purchase_succeeded;
		GoogleIABManager.purchaseFailedEvent += android_purchase_failed;
		BusyPopup.Show();
		GoogleIAB.purchaseProduct(productID);
		IsBusy = true;
	}

	/// <summary>
	/// Wraps the coroutine so UI callers can confirm a purchase with a plain call.
	/// </summary>
	public void BuyConfirmed(string UpgradeID, Upgrades.Upgrade u) {
		StartCoroutine(_BuyConfirmed(UpgradeID, u));
	}
	
	/// <summary>
	/// Looks the upgrade up by ID when none is passed, then checks both balances. On success it
	/// plays the purchase animation where this ID is shown, deducts, records, saves, and rebuilds
	/// both rows in immediate mode. If the check fails it opens the store screen instead.
	/// </summary>
	private IEnumerator _BuyConfirmed(string UpgradeID, Upgrades.Upgrade u) {
		Popup.Hide();

		if (u == null) {
			u = _upgrades.GetUpgradeByID(UpgradeID);
		}
		
		if (gameSaveContainer.ActiveSave().Marbles >= u.MarbleCost && gameSaveContainer.ActiveSave().MegaMarbles >= u.MegaMarbleCost) {
			
			// Purchases made from an info panel wait a second for the panel animation before the
			// rebuild. Purchases from the row do not wait.
			if (UnitInfoPanel.ButtonHandler.UpgradeID == UpgradeID) {
				UnitInfoPanel.PurchaseComplete(false);
				
				yield return new WaitForSeconds(1f);
			} else if (CastleInfoPanel.ButtonHandler.UpgradeID == UpgradeID) {
				CastleInfoPanel.PurchaseComplete(false);
				
				yield return new WaitForSeconds(1f);
			} else {
				for(int i = 0; i < UpgradeButtons.Length; i++) {
					UpgradeScreen_UpgradeButton button = UpgradeButtons[i];
					if (button.UpgradeID == UpgradeID) {
						// The button is moved by -2 on z and its slot is nulled, so the rebuild
						// leaves it alive to finish its animation.
						button.transform.localPosition += new Vector3(0, 0, -2);
						button.PurchaseComplete(true);
						UpgradeButtons[i] = null;
					}
				}
			}

			gameSaveContainer.ActiveSave().Marbles -= u.MarbleCost;
			gameSaveContainer.ActiveSave().MegaMarbles -= u.MegaMarbleCost;
			
			// A non-consumable special attack is recorded as owned and adds -1 to its count. A
			// consumable adds ConsumableValue and is not recorded, so _UpdateDisplay keeps
			// offering it.
			if (u.SpecialAttackType != SpecialAttackType.None) {
				if (!u.Consumable) {
					gameSaveContainer.ActiveSave().AddSpecialAttackCount(u.SpecialAttackType, -1);
					gameSaveContainer.ActiveSave().AddUpgrade(UpgradeID);
				} else {
					gameSaveContainer.ActiveSave().AddSpecialAttackCount(u.SpecialAttackType, u.ConsumableValue);
				}
			} else {
				gameSaveContainer.ActiveSave().AddUpgrade(UpgradeID);
			}
			gameSaveContainer.Save();
			
			// Both rows rebuild immediately, and the labels count from their shown values to the
			// new balances.
			StartCoroutine(InitializeItemButtons(true));
			StartCoroutine(_UpdateMarbleLabels(true));
			Debug.Log("Bought " + UpgradeID);
			yield return 0;
		} else {
			MenuManager.ButtonHit("", "StoreScreen", "", "", false);
		}
	}
	
	/// <summary>
	/// When the selection changed, slides the row to x = 1500 and waits 0.2 s. It then picks the
	/// upgrade list and info panel by item type and adds a button per upgrade not yet owned. If
	/// none remain it adds one "All done!" button.
	/// </summary>
	private IEnumerator _UpdateDisplay(bool immediate) {
		if (currentGroundUnitType != lastGroundUnitType || currentSpecialAttackType != lastSpecialAttackType || currentItemButtonType != lastItemButtonType) {
			SpringPanel.Begin(UpgradeButtonPanel.gameObject, new Vector3(1500, 0, 0), 200f);
			
			yield return new WaitForSeconds(buttonDelayTime);
		}
		
		ArrayList buttonList = new ArrayList();

		Upgrades.Upgrade[] upgrades;
		if (currentItemButtonType == UpgradeScreen_ItemButtonType.Recruitment) {
			upgrades = _upgrades.GetLockedBaseLevelUpgrades(gameSaveContainer, true, false);
			
			GenericInfoPanel.Show("RECRUIT FRIENDS", "Recruit new units here to join you in battle!", "UpgradeScreen_Recruit", immediate);
			CastleInfoPanel.Hide();
			UnitInfoPanel.Hide();
		} else if (currentItemButtonType == UpgradeScreen_ItemButtonType.Purchase) {
			upgrades = _upgrades.GetAvailableUpgradesForPurchase(gameSaveContainer);
			
			GenericInfoPanel.Show("PERKS", "Purchase perks here to turn the tide of battle!", "UpgradeScreen_Perks", immediate);
			CastleInfoPanel.Hide();
			UnitInfoPanel.Hide();
		} else if (currentItemButtonType == UpgradeScreen_ItemButtonType.Tower) {
			upgrades = _upgrades.GetAvailableUpgradesFor(currentGroundUnitType, currentSpecialAttackType, gameSaveContainer, false);
			
			Upgrades.Upgrade u = _upgrades.GetAvailableLevelUpgradeForCastle(gameSaveContainer);
			GenericInfoPanel.Hide();
			CastleInfoPanel.Show(gameSaveContainer, u, immediate);
			UnitInfoPanel.Hide();
		} else if (currentItemButtonType == UpgradeScreen_ItemButtonType.Unit) {
			upgrades = _upgrades.GetAvailableUpgradesFor(currentGroundUnitType, currentSpecialAttackType, gameSaveContainer, false);
			
			GenericInfoPanel.Hide();
			CastleInfoPanel.Hide();
			
			Upgrades.Upgrade u = _upgrades.GetAvailableLevelUpgradeForGroundUnit(currentGroundUnitType, gameSaveContainer);
			UnitInfoPanel.Show(gameSaveContainer, currentGroundUnitType, u, immediate);
		} else {
			upgrades = _upgrades.GetAvailableUpgradesForPurchase(gameSaveContainer);
			GenericInfoPanel.Show("Unknown!", "We don't know what this screen does yet", "upgrade_icon_0", immediate);
			CastleInfoPanel.Hide();
			UnitInfoPanel.Hide();
		}
		
		// Snapshots and clears the current slots. Slots already nulled by _BuyConfirmed stay null
		// and are skipped when destroying.
		UpgradeScreen_UpgradeButton[] oldUpgradeButtons = new UpgradeScreen_UpgradeButton[UpgradeButtons.Length];
		for(int i = 0; i < UpgradeButtons.Length; i++) {
			oldUpgradeButtons[i] = UpgradeButtons[i];
			UpgradeButtons[i] = null;
		}
		
		int j = 0;
		UpgradeScreen_UpgradeButton newButton;
		foreach ( Upgrades.Upgrade u in upgrades ) {
			if (!gameSaveContainer.ActiveSave().HasUpgrade(u.IDTag)) {
				newButton = GameObject.Instantiate(UpgradeButtonPrefab) as UpgradeScreen_UpgradeButton;
				newButton.name = "UpgradeButton" + (j < 10 ? "0" : "") + j;
				newButton.transform.parent = UpgradeButtonGrid.transform;
				// Buttons start one cell in: j = 2 with cellWidth 200 gives x = 200 + 400 = 600.
				newButton.transform.localPosition = new Vector3(UpgradeButtonGrid.cellWidth + j * UpgradeButtonGrid.cellWidth, 0, 0);
				newButton.Initialize(true, u.Panel, u.Icon, u.Title, u.Subtitle, u.Description, u.MarbleCost, u.MegaMarbleCost, u.IAPCost, u.IDTag, 
					u.Recommended, gameSaveContainer, iapManager, immediate);
				buttonList.Add(newButton);
				j++;
			}
		}
		// A placeholder button with an empty ID and zero costs, so the row is never empty.
		if (buttonList.Count == 0) {
			newButton = GameObject.Instantiate(UpgradeButtonPrefab) as UpgradeScreen_UpgradeButton;
			newButton.name = "UpgradeButton00";
			newButton.transform.parent = UpgradeButtonGrid.transform;
			newButton.transform.localPosition = new Vector3(UpgradeButtonGrid.cellWidth + 0 * UpgradeButtonGrid.cellWidth, 0, 0);
			newButton.Initialize(true, 3, 7, "All done!", "No more upgrades", "All set for now! Check in later for more special upgrades!", 
				0, 0, "", "", false, gameSaveContainer, iapManager, immediate);
			buttonList.Add(newButton);
			j++;
		}

		UpgradeButtons = new UpgradeScreen_UpgradeButton[buttonList.Count];
		for(int i = 0; i < buttonList.Count; i++) {
			UpgradeButtons[i] = (UpgradeScreen_UpgradeButton)buttonList[i];
		}
		
		// A new selection springs the row back to the start. Redrawing the same selection keeps
		// the scroll, snapped to whole cells.
		if (currentGroundUnitType != lastGroundUnitType || currentSpecialAttackType != lastSpecialAttackType || currentItemButtonType != lastItemButtonType) {
			SpringPanel.Begin(UpgradeButtonPanel.gameObject, Vector3.zero, 6f);
		} else {
			// Integer division snaps the offset toward zero to a multiple of the cell: x = -530
			// with cellWidth 200 gives -2, so -400. The offset is then clamped to the row width,
			// so 3 buttons of 200 allow -600 at most.
			float currX = (int)UpgradeButtonPanel.transform.localPosition.x / (int)UpgradeButtonGrid.cellWidth * UpgradeButtonGrid.cellWidth;
			if (currX < -(UpgradeButtonGrid.cellWidth * UpgradeButtons.Length)) {
				currX = -(UpgradeButtonGrid.cellWidth * UpgradeButtons.Length);
			}
			
			SpringPanel.Begin(UpgradeButtonPanel.gameObject, new Vector3(currX, 0, 0), 6f);
		}
		
		// Recorded after drawing, so the next call compares against what is on screen.
		lastGroundUnitType = currentGroundUnitType;
		lastSpecialAttackType = currentSpecialAttackType;
		lastItemButtonType = currentItemButtonType;
		
		yield return 0;
		
		foreach(UpgradeScreen_UpgradeButton button in oldUpgradeButtons) {
			if (button != null) {
				Destroy(button.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Animated mode counts the marble label toward the saved value in steps of 100 and the mega
	/// marble label in steps of 1. Each step takes 0.02 s and the last step is clamped, so 1250 to
	/// 1000 shows 1150, 1050, 1000. The start values are parsed from the label text, so the labels
	/// must hold plain integers.
	/// </summary>
	private IEnumerator _UpdateMarbleLabels(bool animated) {
		Debug.Log("Updating marbles: " + gameSaveContainer.ActiveSave().Marbles + "m/" + gameSaveContainer.ActiveSave().MegaMarbles + "mm");
		if (!animated) {
			MarbleLabel.text = "" + gameSaveContainer.ActiveSave().Marbles;
			MegaMarbleLabel.text = "" + gameSaveContainer.ActiveSave().MegaMarbles;
		} else {
			int marbles = gameSaveContainer.ActiveSave().Marbles;
			int megaMarbles = gameSaveContainer.ActiveSave().MegaMarbles;
			
			int marblesTemp = int.Parse(MarbleLabel.text);
			while (marblesTemp > marbles) {
				marblesTemp-=100;
				if (marblesTemp < marbles) {
					marblesTemp = marbles;
				}
				MarbleLabel.text = "" + marblesTemp;
				yield return new WaitForSeconds(0.02f);
			}
			while (marblesTemp < marbles) {
				marblesTemp+=100;
				if (marblesTemp > marbles) {
					marblesTemp = marbles;
				}
				MarbleLabel.text = "" + marblesTemp;
				yield return new WaitForSeconds(0.02f);
			}
			
			int megaMarblesTemp = int.Parse(MegaMarbleLabel.text);
			while (megaMarblesTemp > megaMarbles) {
				megaMarblesTemp--;
				if (megaMarblesTemp < megaMarbles) {
					megaMarblesTemp = megaMarbles;
				}
				MegaMarbleLabel.text = "" + megaMarblesTemp;
				yield return new WaitForSeconds(0.02f);
			}
			while (megaMarblesTemp < megaMarbles) {
				megaMarblesTemp++;
				if (megaMarblesTemp > megaMarbles) {
					megaMarblesTemp = megaMarbles;
				}
				MegaMarbleLabel.text = "" + megaMarblesTemp;
				yield return new WaitForSeconds(0.02f);
			}
		}
	}
	
	/// <summary>
	/// Only the first sword upgrade has a follow-up: it unlocks the free upgrades and loads the
	/// level select screen.
	/// </summary>
	public void PurchaseAnimationFinished(string UpgradeID) {
		if (UpgradeID == "Upgrade_Player_Sword0") {
			_upgrades.UnlockFreeUpgrades(gameSaveContainer);
			MenuManager.LoadMenu("LevelSelectScreen", false);
		}
	}
	
	/// <summary>
	/// Swaps the setup handlers for inventory handlers and queries every product ID the IAPManager
	/// lists.
	/// </summary>
	public void android_billing_supported() {
		GoogleIABManager.billingSupportedEvent -= android_billing_supported;
		GoogleIABManager.billingNotSupportedEvent -= android_billing_notsupported;
		
		GoogleIABManager.queryInventorySucceededEvent += android_queryinventory_succeeded;
		GoogleIABManager.queryInventoryFailedEvent += android_queryinventory_failed;
		GoogleIAB.queryInventory(iapManager.GetProductIDs());
	}
	
	/// <summary>
	/// Removes the setup handlers and clears the busy state. Prices are not fetched, so IsUpToDate
	/// is not set here.
	/// </summary>
	public void android_billing_notsupported(string message) {
		GoogleIABManager.billingSupportedEvent -= android_billing_supported;
		GoogleIABManager.billingNotSupportedEvent -= android_billing_notsupported;
		
		BusyPopup.Hide();
		IsBusy = false;
	}
	
	/// <summary>
	/// Stores each product's price, marks prices current, and updates the cost label on shown
	/// upgrade buttons that have a known price. Purchases still owned are then consumed, which
	/// credits them through android_consume_succeeded.
	/// </summary>
	public void android_queryinventory_succeeded(List<GooglePurchase> purchaseList, List<GoogleSkuInfo> skuInfoList) {
		GoogleIABManager.queryInventorySucceededEvent -= android_queryinventory_succeeded;
		GoogleIABManager.queryInventoryFailedEvent -= android_queryinventory_failed;
		
		foreach(GoogleSkuInfo skuInfo in skuInfoList) {
			iapManager.SetIAPCost(skuInfo.productId, skuInfo.price);
		}
		iapManager.IsUpToDate = true;
		
		foreach(UpgradeScreen_UpgradeButton button in UpgradeButtons) {
			if (button.IAPCost != string.Empty && iapManager.GetIAPCost(button.IAPCost) != string.Empty) {
				button.UpdateCostLabel(iapManager.GetIAPCost(button.IAPCost));
			}
		}
		
		BusyPopup.Hide();
		IsBusy = false;
		
		if (purchaseList.Count > 0) {
			string[] productIDs = new string[purchaseList.Count];
			for(int i = 0; i < purchaseList.Count; i++) {
				productIDs[i] = purchaseList[i].productId;
				GoogleIABManager.consumePurchaseSucceededEvent += android_consume_succeeded;
				GoogleIABManager.consumePurchaseFailedEvent += android_consume_failed;
			}
			GoogleIAB.consumeProducts(productIDs);
		}
	}
	
	/// <summary>
	/// Removes the inventory handlers, alerts, and clears busy. IsUpToDate is not set, so IAP
	/// buying keeps asking the player to wait.
	/// </summary>
	public void android_queryinventory_failed(string message) {
		GoogleIABManager.queryInventorySucceededEvent -= android_queryinventory_succeeded;
		GoogleIABManager.queryInventoryFailedEvent -= android_queryinventory_failed;
		
		EtceteraAndroid.showAlert("Failed to communicate with Google Play", "Could not retrieve list of in-app purchases!", "Ok");
		BusyPopup.Hide();
		IsBusy = false;
	}
	
	/// <summary>
	/// The purchase is consumed at once, and currency is credited only when that consumption
	/// succeeds. A PlayerPrefs flag records that an IAP was made.
	/// </summary>
	public void android_purchase_succeeded(GooglePurchase purchase) {
		GoogleIABManager.purchaseSucceededEvent -= android_purchase_succeeded;
		GoogleIABManager.purchaseFailedEvent -= android_purchase_failed;
		
		GoogleIABManager.consumePurchaseSucceededEvent += android_consume_succeeded;
		GoogleIABManager.consumePurchaseFailedEvent += android_consume_failed;
		GoogleIAB.consumeProduct(purchase.productId);
		
		StorePopup.Hide();
		BusyPopup.Hide();
		IsBusy = false;
		
		PlayerPrefs.SetString("DidPurchaseIAP", "true");
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Removes the purchase handlers, shows the billing message, and closes the store and busy
	/// popups.
	/// </summary>
	public void android_purchase_failed(string message) {
		GoogleIABManager.purchaseSucceededEvent -= android_purchase_succeeded;
		GoogleIABManager.purchaseFailedEvent -= android_purchase_failed;
		
		EtceteraAndroid.showAlert("In-app purchase failed", "Failed to purchase an in-app purchase!\n" + message, "Ok");
		StorePopup.Hide();
		BusyPopup.Hide();
		IsBusy = false;
	}
	
	/// <summary>
	/// Adds the product's marble and mega marble amounts to the save, saves, and animates the
	/// labels. Unknown product IDs only raise an alert.
	/// </summary>
	public void android_consume_succeeded(GooglePurchase purchase) {
		GoogleIABManager.consumePurchaseFailedEvent -= android_consume_failed;
		GoogleIABManager.consumePurchaseSucceededEvent -= android_consume_succeeded;
		
		IAPManager._IAP iapItem = iapManager.GetIAP(purchase.productId);
		if (iapItem != null) {
			gameSaveContainer.ActiveSave().Marbles += iapItem.Marbles;
			gameSaveContainer.ActiveSave().MegaMarbles += iapItem.MegaMarbles;
			gameSaveContainer.Save();
			
			StartCoroutine(_UpdateMarbleLabels(true));
		} else {
			EtceteraAndroid.showAlert("In-app purchase consumption failed", "Failed to consume an in-app purchase! Unknown IAP type.", "Ok");
		}
	}
	
	/// <summary>
	/// Removes both consume handlers and alerts with the billing message. No currency is credited
	/// on this path.
	/// </summary>
	public void android_consume_failed(string message) {
		GoogleIABManager.consumePurchaseFailedEvent -= android_consume_failed;
		GoogleIABManager.consumePurchaseSucceededEvent -= android_consume_succeeded;
		
		EtceteraAndroid.showAlert("In-app purchase consumption failed", "Failed to consume an in-app purchase!\n" + message, "Ok");
	}
}
