/*
 * Shop menu controller that builds one EquipmentItem per loaded equipment and tracks which slot
 * the slider has centred. It drives the name, description, buy, equip and level-unlock widgets for
 * that slot. Load applies the saved outfit and head to the athlete. Start builds the slots and
 * must run before Activate, which indexes selectItems. Equipping, buying and level unlocks update
 * EquipmentDataManager, refresh every slot in the affected category and change the athlete's
 * appearance. The saved flags "p" (new indication) and "q" (item to show on the next open) are
 * read and cleared here.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class EquipmentView : SingletonMonoBehaviour<EquipmentView>, IGUIWithWeapons
{
    public SliderMenu sliderMenu;
    public EquipmentItem selectItemPrefab;
	public TextMeshPro nameDisplay;
	public TextMeshPro descriptionDisplay;
    public AnimatedButton closeButton;
    public EquipmentDataManager equipmentManager;

	private bool isDragged = false;

    int currentIndex = 0;
	List<EquipmentItem> selectItems = null;

    //  Buy stuff
    public NorreTo.Button buyButton;
    public ButtonGreyer buyButtonGreyer;
    public TextMeshPro buyButtonCaption;

    public GameObject levelUnlockInfoBox;
    public TextMeshPro levelUnlockInfoCaption;

    public GameObject equipText;
    public GameObject unequipText;

    public AnimatedButton equipButton;
    public ShaderColorFadeInOut bgColorFade;

    public AthleteAppearance athleteAppearance;

    //  Player preview stuff
    public GameObject menuHolder;
    public GameObject playerPreview;
    private Vector3 playerPreviewInitialPos;
    private bool firstActivateDone = false;

    public IAPBuyModule buyModule;

    public GameObject newIndication;

    public void Load()
    {
        // Outfit and head fall back to an empty resource string when nothing is equipped in that
        // category.
        equipmentManager.Load();
        EquipmentData equiped = equipmentManager.GetEquippedItem(EquipmentData.Category.Outfit);
        string resource = string.Empty;
        if (equiped != null)
        {
            resource = equiped.resource;
        }
        athleteAppearance.LoadOutfit(resource);

        equiped = equipmentManager.GetEquippedItem(EquipmentData.Category.Head);
        string hResource = string.Empty;
        if (equiped != null)
        {
            hResource = equiped.resource;
        }
        athleteAppearance.LoadHead(hResource);

        UpdateNewIndication();
    }

    public void UpdateNewIndication()
    {
        // "p" defaults to 1, so the indication shows until it is cleared here or in Activate.
        bool showNewIndication = Saving.GetValue<int>("p", 1) > 0;
        if(showNewIndication)
        {
            // Hide the indication when there is no cash present to claim
            if (Saving.GetValue<int>("a", 0) == 0)
            {
                showNewIndication = false;
                Saving.data.AddValue("p", 0);
                Saving.Save();
            }
        }

        newIndication.SetActive(showNewIndication);
    }

    public void PlayerPreviewPressed()
    {
        // The menu's active state decides the direction, so repeated presses alternate between
        // opening and closing.
        bool isEquipping = !menuHolder.activeSelf;
        if (isEquipping)
        {
            Activate();
        }
        else
        {
            Close();
        }
    }

    public void Activate()
    {
        MapController.instance.menuState = MapController.MenuState.Equip;

        menuHolder.SetActive(true);
        closeButton.Activate(0f);
        bgColorFade.Fade(true);

        //  PlayerPreview animations
        Vector3 pos = playerPreview.transform.localPosition;
        // The preview is pushed 20 units back in z and lowered by 1 over 0.2 seconds. Close
        // restores the full recorded position.
        pos.z = playerPreviewInitialPos.z - 20f;
        playerPreview.transform.localPosition = pos;

        // Cancelling first stops a running Close tween, whose completion would otherwise snap the
        // preview back to its initial position.
        LeanTween.cancel(playerPreview);
        LeanTween.moveLocalY(playerPreview, playerPreviewInitialPos.y - 1f, 0.2f).setEaseInOutQuad();

        // A saveId saved under "q" forces the menu to scroll to that item again, even after the
        // first opening.
        int equipmentSaveIdOfShownItem = Saving.GetValue<int>("q", -1);
        if(equipmentSaveIdOfShownItem >= 0)
        {
            firstActivateDone = false;
        }
        if(!firstActivateDone)
        {
            int idx = 0;
            // If no slot matches, or "q" was -1, idx stays 0 and the first slot is shown.
            for (int i = 0, i_max = selectItems.Count; i < i_max; i++)
            {
                if(selectItems[i].data.saveId == equipmentSaveIdOfShownItem)
                {
                    idx = i;
                    break;
                }
            }

            Saving.data.AddValue("q", -1);

            // The slider starts three spacings to the left before clicking the target item,
            // passing 3f to ClickedOnItem.
            sliderMenu.transform.localPosition = Vector3.right * -sliderMenu.spacing * 3f;
            sliderMenu.ClickedOnItem(selectItems[idx].transform, 3f);

            firstActivateDone = true;
        }

        newIndication.SetActive(false);

        Saving.data.AddValue("p", 0);
        Saving.Save();
    }

    public void Close()
    {
        menuHolder.SetActive(false);
        bgColorFade.Fade(false);

        MapController.instance.menuState = MapController.MenuState.Main;

        //  PlayerPreview animations
        LeanTween.cancel(playerPreview);
        // On completion the whole initial position is restored, which undoes the z offset applied
        // by Activate.
        LeanTween.moveLocalY(playerPreview, playerPreviewInitialPos.y, 0.2f).setEaseInOutQuad().setOnComplete(
            () =>
            {
                playerPreview.transform.localPosition = playerPreviewInitialPos;
            });
    }

    protected virtual void Start()
    {
        // Recorded before anything moves the preview, because Activate and Close both offset from
        // this position.
        playerPreviewInitialPos = playerPreview.transform.localPosition;

        Setup();

        ActivateItem(selectItems[currentIndex]);
        sliderMenu.ClickedOnItem(selectItems[currentIndex].transform);
        // Both indexes are 0 on start.
        ItemHighlightOnAndOff(currentIndex, 0);

        buyModule.OnBought += OnBought;

        weaponLevelUpModule.Init(this, false);
    }

    protected virtual void Setup()
	{
        sliderMenu.ItemHighlightOnAndOff += ItemHighlightOnAndOff;

        // Relies on equipmentManager.Load having filled loadedEquipments already.
        EquipmentData[] equipments = equipmentManager.loadedEquipments;

        selectItems = new List<EquipmentItem>();

        Dictionary<int, int> unlockableEquipments = MapController.instance.levelManager.GetUnlockableEquipments();

        bool levelUpsAvailable = WeaponManager.instance.levelUpsAvailable;

        foreach (EquipmentData data in equipments)
        {
            // Always-unlocked guns are skipped when weapon level-ups are unavailable, so slot
            // indexes need not match loadedEquipments indexes.
            if(!levelUpsAvailable && data.category == EquipmentData.Category.Gun && data.purchaseType == EquipmentData.PurchaseType.AlwaysUnlocked)
            {
                continue;
            }

            EquipmentItem newItem = Instantiate(selectItemPrefab) as EquipmentItem;
            sliderMenu.AddToList(newItem.transform);

            // The level map is keyed by saveId. Items missing from it get -1, meaning no level
            // unlock.
            int unlockLvl = unlockableEquipments.ContainsKey(data.saveId) ? unlockableEquipments[data.saveId] : -1;
            newItem.Init(data, MapController.instance.guiCamera, unlockLvl);

            selectItems.Add(newItem);
        }
    }

    public WeaponLevelUpModule weaponLevelUpModule;
    private void ItemHighlightOnAndOff(int itemOn, int itemOff)
    {
        // Off is applied before on, so when both indexes are the same the slot ends up
        // highlighted.
        selectItems[itemOff].Highlight(false);
        selectItems[itemOn].Highlight(true);

        ActivateItem(selectItems[itemOn]);
        currentIndex = itemOn;
    }

    public GameObject soldOutPanel;
    protected virtual void ActivateItem(EquipmentItem item)
    {
        nameDisplay.text = item.data.name.ToUpper();
        descriptionDisplay.text = item.data.description;

        bool isLocked = item.data.activeStatus == EquipmentData.LOCKED;
        bool isConsumable = item.data.purchaseType == EquipmentData.PurchaseType.Consumable;

        bool isSoldOut = false;
        // Only the gun tweak kit can be sold out, and the weapon module decides whether it is.
        if (isConsumable && item.data.saveId == EquipmentDataManager.GUNTWEAKKIT_ID)
        {
            isSoldOut = weaponLevelUpModule.IsGunKitSoldout();
        }
        soldOutPanel.SetActive(isSoldOut);

        // Locked and consumable items show a buy path or level info. Unlocked non-consumables show
        // the equip toggle instead.
        if (isLocked || isConsumable)
        {
            equipButton.gameObject.SetActive(false);

            if(!item.IsLevelUnlock())
            {
                // The buy button hides when the item is sold out and is greyed while the purchaser
                // is not initialized. An empty price falls back to a fixed caption.
                buyButton.gameObject.SetActive(!isSoldOut);
                levelUnlockInfoBox.SetActive(false);

                string priceString = item.data.IAPprice;
                if(string.IsNullOrEmpty(priceString))
                {
                    priceString = "买";
                }
                buyButtonGreyer.SetGrey(!IAP.Purchaser.IsInitialized(), true);
                buyButtonCaption.text = priceString;
            }
            else
            {
                levelUnlockInfoBox.SetActive(true);

                buyButton.gameObject.SetActive(false);

                levelUnlockInfoCaption.text = "解锁需要 关卡 " + item.unlocksAtLevel.ToString();
            }
        }
        else
        {
            levelUnlockInfoBox.SetActive(false);
            buyButton.gameObject.SetActive(false);

            // Guns never show the equip toggle once unlocked.
            bool canBeEquiped = item.data.category != EquipmentData.Category.Gun;
            equipButton.gameObject.SetActive(canBeEquiped);
            if(canBeEquiped)
            {
                // Passing true shows the equip caption, so an item that is not yet equipped offers
                // to equip.
                ToggleEquipUnequipButtons(item.data.activeStatus != EquipmentData.EQUIPPED, false);
            }
        }

        // Non-gun items, and guns without a matching WeaponData, pass null to the weapon module.
        WeaponData data = null;
        if (item.data.category == EquipmentData.Category.Gun)
        {
            WeaponData[] wDatas = WeaponManager.instance.weapons;
            int id = item.data.saveId;
            foreach (WeaponData wData in wDatas)
            {
                if (wData.equipmentSaveId == id)
                {
                    data = wData;
                    break;
                }
            }
        }
        weaponLevelUpModule.OnActivatedItem(data);
    }

	/// <summary>
	/// Reloads the visuals of every slot that shares the gift's category.
	/// </summary>
	public void GiftBought(EquipmentData data)
	{
		EquipmentData.Category category = data.category;
		foreach (EquipmentItem item in selectItems)
		{
			if (item.data.category == category)
			{
				item.Reload();
			}
		}
	}

	//  SelectItem Pressed
	public virtual void PressItem(EquipmentItem item)
	{
		// A press on the centred slot acts on it, while a press on any other slot only scrolls to
		// it.
		if (selectItems.IndexOf(item) == currentIndex)
		{
			if (equipButton.gameObject.activeSelf)
			{
				OnToggleChanged();
			}
			else if (buyButton.gameObject.activeSelf)
			{
				OnBuyButton();
			}
            else if (levelUnlockInfoBox.activeSelf && item.IsLevelUnlock() && item.unlocksAtLevel <= MapController.instance.levelManager.level)
            {
                // Reached only for a level-unlock item whose level the player has reached. The
                // status is saved as UNLOCKED and the slot and panel are redrawn.
                item.data.activeStatus = EquipmentData.UNLOCKED;
                Saving.data.AddValue("e" + item.data.saveId, item.data.activeStatus);
                Saving.Save();

                item.SetLoadedVisual();
                ActivateItem(item);
            }
		}
		else
		{
			sliderMenu.ClickedOnItem(item.transform);
		}
	}

    public void OnToggleChanged()
    {
        // A visible equipText means the item is not equipped yet, so this press equips it;
        // otherwise the press unequips it.
        bool equipNow = equipText.gameObject.activeSelf;

        ToggleEquipUnequipButtons(!equipNow, false);

        EquipmentData data = selectItems[currentIndex].data;

        EquipCategorized(data, equipNow);

        if(equipNow)
        {
            AudioHub.instance.Play("equip", 0f);
        }
    }

    //Switches to eqip/unequip button
    private void ToggleEquipUnequipButtons(bool toggleEquip, bool animate)
    {
        equipText.gameObject.SetActive(toggleEquip);
        unequipText.gameObject.SetActive(!toggleEquip);

        if (animate)
        {
            equipButton.Activate(0f);
        }
    }

    public void OnBuyButton()
    {
        buyModule.Buy(selectItems[currentIndex].data.IAPId);
    }

    private void EquipCategorized(EquipmentData data, bool equipNow)
    {
        equipmentManager.EquipThisCategorizedObject(data, equipNow);

        EquipmentData.Category category = data.category;
        // Every slot in the category is refreshed, because equipping one item unequips its
        // siblings in EquipmentDataManager.
        foreach (EquipmentItem item in selectItems)
        {
            if (item.data.category == category)
            {
                item.SetLoadedVisual();
            }
        }

        if (data.category == EquipmentData.Category.Outfit)
        {
            // Unequipping loads an empty resource, which clears the outfit or head.
            athleteAppearance.LoadOutfit(equipNow ? data.resource : string.Empty);
        }
        if (data.category == EquipmentData.Category.Head)
        {
            athleteAppearance.LoadHead(equipNow ? data.resource : string.Empty);
        }
    }

    private void OnBought(EquipmentData obj)
    {
        EquipmentItem item = null;

        for (int i = 0, i_max = selectItems.Count; i < i_max; i++)
        {
            if (selectItems[i].data == obj)
            {
                item = selectItems[i];
                break;
            }
        }

        // Data with no slot, such as a gun skipped in Setup, ends in this exception.
        if (item == null)
        {
            throw new UnityException("Did not find item corresponding with productId: " + obj.IAPId);
        }

        AudioHub.instance.Play("buy", 0f);

        // A bought item is equipped immediately, and then its slot and the panel are redrawn.
        EquipCategorized(obj, true);
        item.Reload();
        ActivateItem(item);
    }
    
    public WeaponData GetCurrentWeapon()
    {
        WeaponData[] wDatas = WeaponManager.instance.weapons;
        // Returns null when the centred item has no weapon with a matching equipmentSaveId.
        int id = selectItems[currentIndex].data.saveId;
        foreach (WeaponData wData in wDatas)
        {
            if (wData.equipmentSaveId == id)
            {
                return wData;
            }
        }

        return null;
    }

    public void OnNoGunKit()
    {
        int gunKitId = EquipmentDataManager.GUNTWEAKKIT_ID;

        foreach (EquipmentItem item in selectItems)
        {
            if (item.data.saveId == gunKitId)
            {
                // Scrolls to the gun kit slot, passing 5f to ClickedOnItem. Nothing happens if no
                // slot has that saveId.
                sliderMenu.ClickedOnItem(item.transform, 5f);
                break;
            }
        }
    }

    public void OnLevelUpSuccessful()
    {
        int gunKitId = EquipmentDataManager.GUNTWEAKKIT_ID;

        foreach (EquipmentItem item in selectItems)
        {
            if (item.data.saveId == gunKitId)
            {
                // Refreshes the gun kit slot's counter and lock state.
                item.SetLoadedVisual();
                break;
            }
        }

        if(menuHolder.activeSelf)
        {
            EquipmentItem item = selectItems[currentIndex];
            Vector3 scale = item.transform.localScale;
            // The centred slot shrinks by 0.5 on each axis and then springs back to its captured
            // scale over 0.5 seconds with an elastic overshoot.
            item.transform.localScale += -Vector3.one * 0.5f;
            LeanTween.scale(item.gameObject, scale, 0.5f).setEaseOutElastic().setOvershoot(3f);
        }
    }

    public void UpdateConsumable(int saveId)
    {
        // Only the first slot with this saveId is refreshed.
        foreach (EquipmentItem item in selectItems)
        {
            if (item.data.saveId == saveId)
            {
                item.SetLoadedVisual();
                break;
            }
        }
    }
}
