/*
 * Runs the weapon pick screen. Start builds one select item per weapon from WeaponManager, plus a
 * level-up kit item when available, and then highlights the saved weapon. Whenever the slider
 * highlights an item, ItemHighlightOnAndOff makes it current, and ActivateItem decides which of
 * the go, reload, buy and sold-out panels show. GoButton stores the choice in WeaponManager and
 * passes the weapon to OnSelectedWeapon. Reloading is paid from the saved count shown on the scrap
 * counter or by a rewarded video; buying goes through buyModule, which reports back through
 * OnBought.
 */
using UnityEngine;
using UnityEngine.Analytics;
using NorreTo;
using TMPro;
using System.Collections.Generic;
using DalteRia;

public class WeaponSelector : SingletonMonoBehaviour<WeaponSelector>, IGUIWithWeapons
{
    public WeaponSelectItem selectItemPrefab;
    public Transform selectItemParent;
    protected List<WeaponSelectItem> selectItems;
    /// <summary>
    /// Index into selectItems; GoButton writes it back to WeaponManager.currentlySelectedWeapon.
    /// </summary>
    protected int currentWeaponIndex = 0;

    [HideInInspector]
    public bool isShowing;
    public System.Action<WeaponData> OnSelectedWeapon;
    public Button goButton;
    public GameObject reloadPanel;
    public GameObject buybutton;
    public TextMeshPro buyButtonCaption;
    public ButtonGreyer buyButtonGreyer;
    public GameObject soldOutPanel;
    public TextMeshPro scrapCounter;
    public EquipmentDataManager equipmentManager;
    public TextMeshPro nameDisplay;
    public SliderMenu sliderMenu;
    const int RELOAD_COST = 30;
    public TextMeshPro reloadCostDisplay;
    /// <summary>
    /// Set only in ActivateItem's reload branch; ReloadByScrap charges this amount.
    /// </summary>
    int reloadCostForCurrent;
    public Shaker reloadIndication;
    public Shaker noScrapIndication;
    public Camera guiCamera;
    /// <summary>
    /// True while a press that began below the slider is being held on goButton.
    /// </summary>
    bool fingerDownSlideGo = false;

    public ButtonGreyer movieButtonGreyer;
    public ButtonGreyer scrapButtonGreyer;

    public IAPBuyModule buyModule;
    public WeaponLevelUpModule weaponLevelUpsModule;


    /// <summary>
    /// WeaponManager must exist before Setup reads its weapons, so it is loaded from Resources when
    /// missing. Only the first weapon is listed when the two saved values summed here are both
    /// zero.
    /// </summary>
    protected virtual System.Collections.IEnumerator Start()
    {
        equipmentManager.Load();

        if (SingletonOverScenes<WeaponManager>.instance == null)
        {
            WeaponManager wm = Resources.Load<WeaponManager>("WeaponManager");
            Instantiate(wm);
            SingletonOverScenes<WeaponManager>.instance.Load();
        }

        buyModule.OnBought += OnBought;
        int medals = Saving.GetValue<int>("a", 0) + Saving.GetValue<int>("f", 0);
        bool onlyFirstItem = (medals == 0);
        Setup(onlyFirstItem);

        SetScrapCounter(Saving.GetValue<int>("b", 0));

        currentWeaponIndex = SingletonOverScenes<WeaponManager>.instance.currentlySelectedWeapon;
        // Scrolls the slider to the saved weapon; the highlight itself waits for the frames below.
        sliderMenu.ClickedOnItem(selectItems[currentWeaponIndex].transform);
        reloadCostDisplay.text = RELOAD_COST.ToString();

        sliderMenu.OnFingerDownOutsideChildren += SliderMenu_OnFingerDownOutsideChildren;
        sliderMenu.OnFingerUp += OnFingerUp; 

        RemoveAds();

        weaponLevelUpsModule.Init(this, onlyFirstItem);

        //https://forum.unity3d.com/threads/layoutgroup-sizefilters-and-third-frame-delay-workaround.444898/
        yield return null;
        yield return null;

        /*
        select the preselected weapon here.
        1. we don't want it selected while at the init stage seeing as that would sashay it into place without the UI being active. so we call highlight manually
        2. on the following frames highlight set by the listener


        this list has to be populated before selecting an item. AND, for some reason also (this is heavily mythical)
        we need at least 2 frames delay between instantiating the horizontal layout group 
        and applying the select item highlighting animation.
        https://forum.unity3d.com/threads/layoutgroup-sizefilters-and-third-frame-delay-workaround.444898/
        */
        ItemHighlightOnAndOff(currentWeaponIndex, 0);
    }

    /// <summary>
    /// When that saved value equals 2, it hides the video button and centres the scrap button at x
    /// 0.
    /// </summary>
    private void RemoveAds()
    {
        int wasBought = Saving.GetValue<int>("e" + 40, 0);
        if (wasBought == 2)
        {
            movieButtonGreyer.gameObject.SetActive(false);
            Vector3 p = scrapButtonGreyer.transform.localPosition;
            p.x = 0;            
            scrapButtonGreyer.transform.localPosition = p;
        }
    }

    /// <summary>
    /// Finds the item by reference to its EquipmentData and throws if none matches. It then unlocks
    /// and loads the item and re-runs ActivateItem to refresh the panels.
    /// </summary>
    private void OnBought(EquipmentData data)
    {
        WeaponSelectItem item = null;
        for (int n = selectItems.Count, i = 0; i < n; ++i)
        {
            if (selectItems[i].equipmentData == data)
            {
                item = selectItems[i];
                break;
            }
        }

        if (item == null)
        {
            throw new UnityException("Did not find item corresponding with productId: " + data.IAPId);
        }

        if (item.blueprint != null)
        {
            item.blueprint.isUnlocked = true;
            item.blueprint.isLoaded = true;
        }
        item.SetLoadedVisual(true);
        ActivateItem(item);

        SingletonMonoBehaviour<AudioHub>.instance.Play("buy", 0f);
    }

    /// <summary>
    /// Finishes a go press that began below the slider. Update clears the flag if the slider starts
    /// dragging.
    /// </summary>
    void OnFingerUp()
    {
        if (fingerDownSlideGo)
        {
            goButton.ForceFingerUpOnButton();
        }
        fingerDownSlideGo = false;
    }




    void SliderMenu_OnFingerDownOutsideChildren(Vector3 worldPosition)
    {
        // A press more than 4 units below the slider's centre starts a press on goButton, but only
        // when goButton is showing.
        if (worldPosition.y - sliderMenu.transform.position.y < -4f
            && goButton.gameObject.activeSelf == true)
        {
            goButton.FingerDown(Vector2.zero, worldPosition);
            fingerDownSlideGo = true;
        }
    }
    
    protected virtual void Setup(bool onlyFirstItem = false)
    {
        // Subscribes each call, so calling Setup twice would double the handler.
        sliderMenu.ItemHighlightOnAndOff += ItemHighlightOnAndOff;
        //Get all weapon from weapppon manager
        WeaponData[] weapons = SingletonOverScenes<WeaponManager>.instance.weapons;
        selectItems = new List<WeaponSelectItem>();
        for (int i = 0; i < weapons.Length; i++)
        {
            WeaponSelectItem selectItem = Instantiate(selectItemPrefab);
            sliderMenu.AddToList(selectItem.transform);
            selectItem.Init(weapons[i], guiCamera);
            selectItems.Add(selectItem);
            if (onlyFirstItem)
            {
                break;
            }
        }
        // The kit item is appended last; OnNoGunKit and OnLevelUpSuccessful take the last item as
        // the kit.
        if (!onlyFirstItem && SingletonOverScenes<WeaponManager>.instance.levelUpsAvailable)
        {
            EquipmentData ed = equipmentManager.GetItemFromCategory(41, EquipmentData.Category.None);
            WeaponSelectItem selectItem = Instantiate(selectItemPrefab);
            sliderMenu.AddToList(selectItem.transform);
            selectItem.Init(ed, guiCamera);
            selectItems.Add(selectItem);
        }
    }

    public void NextButton()
    {
        int n = selectItems.Count;
        // Wraps around: with 3 items, index 2 goes to 0.
        currentWeaponIndex = (currentWeaponIndex + 1) % n;
        for (int i = 0; i < n; ++i)
        {
            if (i == currentWeaponIndex)
            {
                selectItems[i].Highlight(true);
                ActivateItem(selectItems[i]);
                sliderMenu.ClickedOnItem(selectItems[i].transform);
            }
            else
            {
                selectItems[i].Highlight(false);
            }
        }
    }

    protected virtual void ActivateItem(WeaponSelectItem item)
    {
        soldOutPanel.SetActive(false);
        // A loaded gun shows only the go button. Other items show sold-out, buy or reload, in that
        // order of priority.
        if (item.IsGun() && item.blueprint.isLoaded)
        {
            goButton.gameObject.SetActive(true);
            reloadPanel.SetActive(false);
            buybutton.SetActive(false);
        }
        else
        {
            goButton.gameObject.SetActive(false);

            bool isConsumable = item.equipmentData.purchaseType == EquipmentData.PurchaseType.Consumable;
            bool soldout = false;

            // Only that one consumable can be sold out.
            if (isConsumable && item.equipmentData.saveId == 41)
            {
                soldout = weaponLevelUpsModule.IsGunKitSoldout();
            }          

            if (isConsumable && soldout)
            {
                soldOutPanel.SetActive(true);
                reloadPanel.SetActive(false);
                buybutton.SetActive(false);
            }
            else if (isConsumable || (item.blueprint.isIAP && !item.blueprint.isUnlocked))
            {
                buybutton.SetActive(true);
                string price = item.equipmentData.IAPprice;
                if (string.IsNullOrEmpty(price))
                {
                    price = "买";
                }
                buyButtonCaption.text = price;
                reloadPanel.SetActive(false);
                // Buying is greyed out while the purchaser is not initialised.
                buyButtonGreyer.SetGrey(IAP.Purchaser.IsInitialized() == false, true);
            }
            else
            {
                // Cost drops by 10 per level from 2 up: level 1 costs 30, level 2 costs 20, level
                // 3 and above cost 10.
                reloadCostForCurrent = RELOAD_COST;
                if (item.blueprint.level >= 2)
                {
                    reloadCostForCurrent -= 10; 
                }
                if (item.blueprint.level >= 3)
                {
                    reloadCostForCurrent -= 10; 
                }
                
                reloadCostDisplay.text = reloadCostForCurrent.ToString();

                reloadPanel.SetActive(true);
                buybutton.SetActive(false);

                movieButtonGreyer.SetGrey(ShowHeyZap.IsIncentivizedAvailable() == false, true);
                // Greyed out when the saved count is below this item's cost.
                scrapButtonGreyer.SetGrey(Saving.GetValue<int>("b", 0) < reloadCostForCurrent, false);
            }
        }

        nameDisplay.text = string.Format("-{0}-", item.GetName().ToUpper());
        weaponLevelUpsModule.OnActivatedItem(item.blueprint);

        if (SingletonMonoBehaviour<EventController>.instance.introTutorial.enabled == false)
        {
            Athlete player = SingletonMonoBehaviour<EventController>.instance.athletes[0];
            if (player && item.blueprint != null)
            {
                // The second argument is true for locked weapons.
                player.LoadLegGuns(item.blueprint.weaponResource, item.blueprint.isUnlocked == false);
            }
        }
    }


    /// <summary>
    /// Records the choice, hands it to OnSelectedWeapon and hides the screen.
    /// </summary>
    public void GoButton()
    {
        SingletonOverScenes<WeaponManager>.instance.currentlySelectedWeapon = currentWeaponIndex;
        WeaponData weapon = selectItems[currentWeaponIndex].blueprint;
        selectItems[currentWeaponIndex].Selected();
        
        OnSelectedWeapon(weapon);
        gameObject.SetActive(false);
        SingletonMonoBehaviour<AudioHub>.instance.Play("weaponSelected", 0f);
        
        int id = weapon.equipmentSaveId;
        int numberOfFreeTries = Saving.GetValue<int>("n" + id, 0);
        // Uses up one free try per load: a saved 2 becomes 1, and reloadedByFreeTry stops a second
        // decrement.
        if (numberOfFreeTries > 0 && weapon.reloadedByFreeTry == false)
        {
            --numberOfFreeTries;
            weapon.reloadedByFreeTry = true;
            Saving.data.AddValue("n" + id, numberOfFreeTries);
            Saving.Save();
        }
    }

    // Reload the current Weapon
    public void ReloadButton()
    {
        ReloadByScrap();
    }

    public void BuyButton()
    {
        buyModule.Buy(selectItems[currentWeaponIndex].equipmentData.IAPId);
    }

    /// <summary>
    /// With a delay it only parks the screen 20 units down, where Show's tween to y 0 brings it up
    /// and sets isShowing.
    /// </summary>
    public virtual void Activate(bool useDelay)
    {
        gameObject.SetActive(true);
        if (useDelay)
        {
            transform.localPosition = Vector3.up * -20f;
        }
        else
        {
            isShowing = true;
        }
    }


    // Updates the scrap count in gui
    protected virtual void SetScrapCounter(int amount)
    {
        // Display updated scrap count
        scrapCounter.text = amount.ToString();
    }

    /// <summary>
    /// Tapping the current item acts as go or buy, or shakes the reload hint with an error sound.
    /// Tapping any other item scrolls the slider to it, and the slider's highlight event then
    /// activates it.
    /// </summary>
    public virtual void PressItem(WeaponSelectItem item)
    {
        if (selectItems.IndexOf(item) == currentWeaponIndex)
        {
            if (goButton.gameObject.activeSelf)
            {
                GoButton();
            }
            else if (item.IsGun() == false)
            {
                if (buybutton.activeSelf)
                {
                    BuyButton();
                }
            }
            else if (buybutton.activeSelf == true && item.blueprint.isIAP == true && item.blueprint.isUnlocked == false)
            {
                BuyButton();
            }
            else
            {
                reloadIndication.Shake(0.3f, 0.15f);
                SingletonMonoBehaviour<AudioHub>.instance.Play("error", 0f);
            }
        }
        else
        {
            sliderMenu.ClickedOnItem(item.transform);
        }
    }

    // Reload by scrap
    public void ReloadByScrap()
    {
        int value = Saving.GetValue<int>("b", 0);
        if (value >= reloadCostForCurrent)
        {
            value -= reloadCostForCurrent;
            // Only written when save data exists; the counter shows the new value either way.
            if (Saving.data != null)
            {
                Saving.data.AddValue("b", value);
                Saving.Save();
            }

            // Display updated scrap count
            SetScrapCounter(value);

            string ae = "weaponReloaded";
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("weaponName", selectItems[currentWeaponIndex].GetName());
            data.Add("ad", false);
            Analytics.CustomEvent(ae, data);

            Reload();
        }
        else
        {
            // Reload failed, not enough scrap!
            noScrapIndication.Shake(0.3f, 0.15f);
            SingletonMonoBehaviour<AudioHub>.instance.Play("error", 0f);
        }
    }

    public void ReloadByAd()
    {
        ShowHeyZap.ShowIncentivizedVideo(OnAdFinished);
    }

    /// <summary>
    /// Marks the current weapon loaded and swaps the reload panel for the go button.
    /// </summary>
    void Reload()
    {
        WeaponSelectItem item = selectItems[currentWeaponIndex];
        item.blueprint.isLoaded = true;
        item.SetLoadedVisual(true);
        goButton.gameObject.SetActive(true);
        reloadPanel.SetActive(false);
        SingletonMonoBehaviour<AudioHub>.instance.Play("gunReloadGui", 0f);
    }
    /// <summary>
    /// Reloads only when the video reports success.
    /// </summary>
    void OnAdFinished(bool success)
    {
        if (success)
        {
            Reload();

            string ae = "weaponReloaded";
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("weaponName", selectItems[currentWeaponIndex].GetName());
            data.Add("ad", true);
            Analytics.CustomEvent(ae, data);
        }
        else
        {
            Debug.Log("Reload reward video did not finish or wasn't shown");
        }
    }

    private void ItemHighlightOnAndOff(int itemOn, int itemOff)
    {
        // A negative itemOff skips the unhighlight step.
        if (itemOff >= 0)
        {
            selectItems[itemOff].Highlight(false);
        }

        selectItems[itemOn].Highlight(true);
        ActivateItem(selectItems[itemOn]);
        currentWeaponIndex = itemOn;
    }

    public void Show()
    {
        LeanTween.moveLocalY(gameObject, 0f, 0.6f).setEaseOutBack();
        isShowing = true;
    }


    private void Update()
    {
        if (fingerDownSlideGo && sliderMenu.IsBeingDragged())
        {
            fingerDownSlideGo = false;
            (goButton as AnimatedButtonNode).Reset();
        }
    }

    public WeaponData GetCurrentWeapon()
    {
        return selectItems[currentWeaponIndex].blueprint;
    } 

    public void OnNoGunKit()
    {
        Transform t = selectItems[selectItems.Count - 1].transform;
        sliderMenu.ClickedOnItem(t, 5f);
    }

    /// <summary>
    /// Marks the kit and the current weapon loaded and refreshes the panels.
    /// </summary>
    public void OnLevelUpSuccessful()
    {
        WeaponSelectItem giftItem = selectItems[selectItems.Count - 1];
        giftItem.SetLoadedVisual(true);

        WeaponSelectItem weaponItem = selectItems[currentWeaponIndex];
        ActivateItem(weaponItem);
        weaponItem.SetLoadedVisual(true);

        Vector3 orgScaleW = weaponItem.transform.localScale;
        // Shrinks by 0.5 on each axis (scale 1 becomes 0.5), then springs back over 0.5 s with an
        // elastic overshoot.
        weaponItem.transform.localScale += (-Vector3.one * 0.5f);
        LeanTween.scale(weaponItem.gameObject, orgScaleW, 0.5f).setEaseOutElastic().setOvershoot(3f);
    }
}
