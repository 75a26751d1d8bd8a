/*
 * Drives the settings panel that slides in over the start menu. Toggles write to Saving and are
 * saved at once. Opening the panel hides the title and start buttons, and Close brings them back
 * or steps back from the credits view. The component also listens to the static Purchaser events
 * while enabled and applies purchased or restored items to the loaded equipment list. It waits for
 * that list to load first. Escape closes the innermost open layer, or quits when none is open.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using IAP;

public class SettingsMenu : MonoBehaviour {
    public MainMenu mainMenu;

    [Header("start menu content")]
    public Transform titleTrans;
    public AnimatedButtonNode playButton;
    public AnimatedButton leaderboardButton;
    public AnimatedButton settingsButton;
    public AnimatedButton rateButton;

    [Header("settings content")]
    public GameObject bgCollider;
    public GameObject holder;
    public GameObject creditsHolder;
    public GameObject eraseDialog;
    public GameObject eraseDialogAnimationGroup;
    public AnimatedButton eraseYesButton;
    public AnimatedButton eraseNoButton;
    public ShaderColorFadeInOut eraseFade;
    public GameObject musicToggle;
    public GameObject blurToggle;
    public GameObject notifToggle;
    public TextMeshPro version;
    public AnimatedButton closeButton;
    public Purchaser purchaser;
    public GameObject iapLoader;
    public TextMeshPro blurSettingDisplay;

    /// <summary>
    /// Holds the current blur level: 0, 1 or 2, shown as OFF, LOW or HIGH.
    /// </summary>
    private int blurSetting;

    private void Start() {
        version.text = Application.version;
    }

    /// <summary>
    /// The holder starts 15 units below its rest position and eases up to zero over one second. Any
    /// running tween on it is cancelled first, so repeated opens don't fight. Each toggle's visible
    /// state is copied from saved or static values, so the checkmark objects mirror the stored
    /// settings.
    /// </summary>
    public void Activate() {
        ShowHideStartMenuContent(false);
        holder.SetActive(true);
        LeanTween.cancel(holder);
        holder.transform.localPosition = new Vector3(0f, -15f, 0f);
        LeanTween.moveLocal(holder, Vector3.zero, 1f).setEaseOutExpo();
        bgCollider.SetActive(true);
        musicToggle.SetActive(MusicManager.musicPlayback);
        if (blurToggle) {
            blurToggle.SetActive(Saving.GetValue<bool>("v", true));
        }
        if (notifToggle) {
            notifToggle.SetActive(Saving.GetValue<bool>("s", true));
        }
        closeButton.Activate(0f);
        version.gameObject.SetActive(true);

        UpdateBlurDisplay();
    }

    /// <summary>
    /// The subscriptions are tied to enable and disable, so purchase callbacks reach this menu only
    /// while it is active.
    /// </summary>
    private void OnEnable() {
        Purchaser.OnProductPurchased += OnBuyResponse;
        Purchaser.OnRestoreDone += OnRestoreDone;
    }

    private void OnDisable() {
        Purchaser.OnProductPurchased -= OnBuyResponse;
        Purchaser.OnRestoreDone -= OnRestoreDone;
    }

    /// <summary>
    /// With credits open, Close only steps back to the main settings view. Otherwise it restores
    /// the start menu and hides the whole panel.
    /// </summary>
    public void Close() {
        if (creditsHolder.activeSelf) {
            holder.SetActive(true);
            creditsHolder.SetActive(false);
        }
        else {
            mainMenu.animatedTitleLogo.ForceDone();
            ShowHideStartMenuContent(true);
            bgCollider.SetActive(false);
            holder.SetActive(false);
            closeButton.gameObject.SetActive(false);
            version.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hiding moves the title up 15 units, and showing moves it back to zero. The leaderboard
    /// button appears only while a social user is signed in, and it stays hidden in every other
    /// case.
    /// </summary>
    private void ShowHideStartMenuContent(bool show) {
        mainMenu.isShowing = show;
        LeanTween.cancel(titleTrans.gameObject);
        if (show) {
            LeanTween.moveLocal(titleTrans.gameObject, Vector3.zero, 1f).setEaseOutExpo();
        }
        else {
            LeanTween.moveLocal(titleTrans.gameObject, new Vector3(0f, 15f, 0f), 1f).setEaseOutExpo();
        }

        playButton.gameObject.SetActive(show);

        if (show && Social.localUser.authenticated) {
            leaderboardButton.gameObject.SetActive(show);
            if (leaderboardButton.gameObject.activeSelf) {
                leaderboardButton.Activate(0f);
            }
        }
        else {
            leaderboardButton.gameObject.SetActive(false);
        }


        settingsButton.gameObject.SetActive(show);
        if (settingsButton.gameObject.activeSelf) {
            settingsButton.Activate(0f);
        }

        rateButton.gameObject.SetActive(show);
        if (rateButton.gameObject.activeSelf) {
            rateButton.Activate(0f);
        }
    }

    public void OpenEraseDialog() {
        eraseDialog.SetActive(true);
        // The dialog starts with zero height and springs open vertically with an elastic ease.
        eraseDialogAnimationGroup.transform.localScale = new Vector3(1f, 0f, 1f);
        LeanTween.cancel(eraseDialogAnimationGroup);

        LeanTween.scale(eraseDialogAnimationGroup, Vector3.one, 1f).setEaseOutElastic();
        eraseYesButton.Activate(0f);
        eraseNoButton.Activate(0f);
    }

    public void CloseEraseDialog() {
        eraseDialog.SetActive(false);
    }

    public void OnErasePressed() {
        eraseDialog.SetActive(false);
        SingletonMonoBehaviour<MainMenu>.instance.OnEraseButton();

        // Restarting the coroutine means a second press begins a fresh fade instead of overlapping
        // the previous one.
        StopAllCoroutines();
        StartCoroutine(EraseFadeRoutine());
    }

    private IEnumerator EraseFadeRoutine() {
        eraseFade.Fade(true);
        // The fade-out starts after the fade-in has had its full duration.
        yield return new WaitForSeconds(eraseFade.duration);
        eraseFade.Fade(false);
    }

    public void RestorePurchases() {
        iapLoader.SetActive(true);
        purchaser.RestorePurchases();
    }

    /// <summary>
    /// The loader shown by RestorePurchases is hidden whether or not the restore worked.
    /// </summary>
    private void OnRestoreDone(bool success) {
        iapLoader.SetActive(false);
        if (!success) {
            Debug.LogWarning("Restore failed");
        }
    }

    /// <summary>
    /// Handling is deferred because a purchase event can arrive before the equipment list has
    /// loaded.
    /// </summary>
    void OnBuyResponse(string productId) {
        StartCoroutine(DelayedBuyResponse(productId));
    }
    
    void BuyResponse(string productId) {
        // The first equipment whose IAPId equals the product id wins. A product with no matching
        // item throws.
        EquipmentData[] equipments = mainMenu.equipmentManager.loadedEquipments;

        EquipmentData foundEquipment = null;
        foreach (EquipmentData equip in equipments) {
            if (equip.IAPId == productId) {
                foundEquipment = equip;
                break;
            }
        }

        if (foundEquipment == null) {
            throw new UnityException("RestorePurchase: Did not find item corresponding with productId: " + productId);
        }
        else if (foundEquipment.activeStatus == 0) {//Only change if not previously changed
            // Guns get status 2 and every other category gets 1. The value is stored under "e"
            // plus the item's saveId.
            foundEquipment.activeStatus = foundEquipment.category == EquipmentData.Category.Gun ? 2 : 1;

            Saving.data.AddValue("e" + foundEquipment.saveId, foundEquipment.activeStatus);

            if (foundEquipment.category == EquipmentData.Category.Gun) { //Give gun kit
                int gunKits = Saving.GetValue<int>("l", 0);
                gunKits++;
                Saving.data.AddValue("l", gunKits);
            }
            Saving.Save();
        }
    }

    private IEnumerator DelayedBuyResponse(string productID) {
        // The loop yields one frame at a time until the list is non-null and non-empty, then
        // applies the purchase.
        while (mainMenu.equipmentManager.loadedEquipments == null || mainMenu.equipmentManager.loadedEquipments.Length <= 0) {
            yield return null;
        }

        BuyResponse(productID);
    }

    public void MusicToggle() {
        // The toggle object's active state is the source of truth. Flipping it decides the new
        // value, which is saved as 1 or 0 under "j" and applied to playback right away.
        bool newValue = !musicToggle.activeSelf;

        musicToggle.SetActive(newValue);
        Saving.data.AddValue("j", newValue ? 1 : 0);
        MusicManager.musicPlayback = newValue;

        if (!newValue) {
            SingletonOverScenes<MusicManager>.instance.Stop();
        }
        else {
            SingletonOverScenes<MusicManager>.instance.PlayIntro();
        }

        Saving.Save();
    }

    public void BlurToggle() {
        bool newValue = !blurToggle.activeSelf;

        blurToggle.SetActive(newValue);
        Saving.data.AddValue("v", newValue);
        Saving.Save();
    }

    public void BlurToggleMulti() {
        UpdateBlurDisplay(1);
    }

    /// <summary>
    /// The stored level defaults to 2 and is advanced by change modulo 3. For example, a stored 2
    /// plus 1 gives 3 % 3 = 0, which shows OFF. With change 0 the value is only displayed and
    /// nothing is saved.
    /// </summary>
    private void UpdateBlurDisplay(int change = 0) {
        blurSetting = Saving.GetValue<int>("x", 2);
        blurSetting = (blurSetting + change) % 3;

        if (change != 0) { //save if change
            Saving.data.AddValue("x", blurSetting);
            Saving.Save();
        }

        if (blurSettingDisplay) {
            string[] txt = {"OFF", "LOW", "HIGH"};
            blurSettingDisplay.text = txt[blurSetting];
        }
    }

    public void NotificationToggle() {
        bool newValue = !notifToggle.activeSelf;

        notifToggle.SetActive(newValue);
        Saving.data.AddValue("s", newValue);
        Saving.Save();

        // Turning notifications off also clears any already scheduled through Notifications.
        if (!newValue) {
            Notifications.ClearAll();
        }
    }

    public void CreditsButton() {
        holder.SetActive(false);
        creditsHolder.SetActive(true);
    }

    public void Update() {
        // Escape closes the innermost layer first: the erase dialog, then the settings or credits
        // view. Only when none of them is open does it quit.
        if (Input.GetKeyDown(KeyCode.Escape)) { //canceling
            if (eraseDialog.activeSelf) {
                CloseEraseDialog();
            }
            else if (holder.activeSelf || creditsHolder.activeSelf) {
                Close();
            }
            else { //quit game
                Application.Quit();
                Debug.Log("quit");
            }
        }
    }
}
