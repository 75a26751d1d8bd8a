/*
 * Handles weapon level-ups paid for with gun kits. The kit count is read from Saving under "u" +
 * 41, and each weapon's level under "t" plus its saveId, defaulting to 1. A press asks for
 * confirmation in a native dialog. LevelUp then raises the level up to the weapon's cap, spends a
 * kit, saves, and tells the connected UI. Static and instance checks sum the stored levels against
 * the caps to report whether kits are sold out or none has been used.
 */
using UnityEngine;
using TMPro;

public class WeaponLevelUpModule : MonoBehaviour {
    public TextMeshPro levelDisplay;
    public GameObject[] showWhenLevelUpItem;
    [System.NonSerialized]
    public WeaponData currentWeapon;
    public GameObject allContentHolder;
    private IGUIWithWeapons connectedUI;
    public GameObject levelUpButton;
    public EquipmentDataManager equipManager;

    [Header("optional")]
    public GameObject maxLevelIndication;
    public TextMeshPro gunKitCounter;

    /// <summary>
    /// forceOff hides the content whatever the WeaponManager says. Otherwise the content is visible
    /// only when level-ups are available.
    /// </summary>
    public void Init(IGUIWithWeapons connectedUI, bool forceOff = false) {
        this.connectedUI = connectedUI;

        if (forceOff) {
            allContentHolder.SetActive(false);
        }
        else {
            allContentHolder.SetActive(SingletonOverScenes<WeaponManager>.instance.levelUpsAvailable);
        }
    }

    public void SetLevelDisplay(int level) {
        levelDisplay.text = level.ToString();
    }

    public void OnLevelUpButtonPressed() {
        int gunKits = Saving.GetValue<int>("u" + 41, 0);
        // The weapon is captured before the dialog opens, so the confirm callback levels the
        // weapon that was selected at press time.
        currentWeapon = connectedUI.GetCurrentWeapon();

        if (gunKits == 0) {
            connectedUI.OnNoGunKit();
        }
        else {
            Popup();
        }
    }

    private void Popup() {
        int gunKits = Saving.GetValue<int>("u" + 41, 0);
        string message = "你有 " + gunKits + " 把枪升级了.";
        StanNativeDialog.TwoButtonDialog("升级这个枪", message, OnPopupResult, "升级", "取消");
    }

    private void OnPopupResult(AndroidDialogResult result) {
        // Only the YES result continues. Any other result simply closes the dialog.
        if (result == AndroidDialogResult.YES) {
            PopupOk();
        }
    }

    private void PopupOk() {
        LevelUp(currentWeapon);
    }

    public void LevelUp(WeaponData weaponData) {
        int saveID = weaponData.equipmentSaveId;
        int weaponLevel = Saving.GetValue<int>("t" + saveID, 1);
        weaponLevel += 1;

        // The level is capped at the weapon's maximum. For example, a stored level of 2 on a
        // weapon that isn't always reloaded becomes 3, which is the cap.
        weaponData.level = Mathf.Min(weaponLevel, GetMaxLevel(weaponData));

        Saving.data.AddValue("t" + saveID, weaponData.level);

        levelDisplay.text = weaponData.level.ToString();

        int gunKits = Saving.GetValue<int>("u" + 41, 0);
        // The count is floored at 0, so it never goes negative.
        gunKits = Mathf.Max(0, gunKits - 1);
        Saving.data.AddValue("u" + 41, gunKits);

        if (gunKitCounter) {
            gunKitCounter.text = gunKits.ToString();
        }

        int sliderValue = Saving.GetValue<int>("n" + weaponData.equipmentSaveId, 0);
        // The value stored under "n" plus the saveId is raised to at least 3 and never lowered.
        sliderValue = Mathf.Max(sliderValue, 3);
        Saving.data.AddValue("n" + weaponData.equipmentSaveId, sliderValue);

        SingletonOverScenes<WeaponManager>.instance.ResetReloads();

        // A single Save runs after all the writes, so the level, kit count and slider value are
        // saved together.
        Saving.Save();

        ShowLevelUpOrMax(weaponData);

        connectedUI.OnLevelUpSuccessful();

        SingletonMonoBehaviour<AudioHub>.instance.Play("weaponLevelUp");
    }

    private int GetMaxLevel(WeaponData weaponData) {
        // Weapons marked alwaysReloaded cap at level 2, and all others at 3.
        return weaponData.alwaysReloaded ? 2 : 3;
    }

    private void ShowLevelUpOrMax(WeaponData weaponData) {
        bool isMax = weaponData.level >= GetMaxLevel(weaponData);
        levelUpButton.SetActive(!isMax);

        if (maxLevelIndication) {
            maxLevelIndication.SetActive(isMax);
        }
    }

    public void OnActivatedItem(WeaponData weaponData) {
        bool show = false;

        if (weaponData != null) {
            // An IAP weapon whose "e" status is still 0 counts as not owned, and the level-up
            // controls are hidden for it.
            bool isIAPEquipment = weaponData.isIAP && Saving.GetValue<int>("e" + weaponData.equipmentSaveId, 0) == 0;

            show = !isIAPEquipment;
        }
        
        foreach (GameObject o in showWhenLevelUpItem) {
            o.SetActive(show);
        }

        if (show) {
            ShowLevelUpOrMax(weaponData);
            SetLevelDisplay(weaponData.level);
        }
    }

    public bool IsGunKitSoldout() {
        WeaponData[] wp = SingletonOverScenes<WeaponManager>.instance.weapons;
        int maxLevelWeapons = 0;
        int currentLevelWeapons = 0;

        foreach (WeaponData weapon in wp) {
            int lvl = Saving.GetValue<int>("t" + weapon.equipmentSaveId, 1);

            currentLevelWeapons += lvl;
            maxLevelWeapons += GetMaxLevel(weapon);
        }

        // Remaining level-ups are the sum of the caps minus the sum of the stored levels. For
        // example, caps 3 and 2 with levels 1 and 2 leave 2. Holding 2 kits then counts as sold
        // out.
        int levelUpPoints = maxLevelWeapons - currentLevelWeapons;

        int kitsGot = Saving.GetValue<int>("u" + 41, 0);

        return (levelUpPoints - kitsGot) <= 0;
    }

    /// <summary>
    /// Returns true only when no kits are held, level-ups are available, and every weapon is still
    /// at stored level 1 or lower.
    /// </summary>
    public static bool NoGunKitsUsed() {
        int gunKits = Saving.GetValue<int>("u" + 41, 0);

        if (gunKits > 0) {
            return false;
        }

        if (!SingletonOverScenes<WeaponManager>.instance.levelUpsAvailable) {
            return false;
        }

        WeaponData[] wp = SingletonOverScenes<WeaponManager>.instance.weapons;

        foreach (WeaponData weapon in wp) {
            int lvl = Saving.GetValue<int>("t" + weapon.equipmentSaveId, 1);

            if (lvl > 1) {
                return false;
            }
        }

        return true;
    }
}
