/*
 * Holds each weapon's inspector settings and refreshes its runtime state from saved values. A
 * weapon counts as loaded if it is always reloaded or has free tries saved, and its level is read
 * from save with 1 as the default. Start does this once and reparents the manager under the
 * GameController when one exists.
 */
using UnityEngine;

[System.Serializable]
public class WeaponData
{
    public string weaponResource;
    public bool alwaysReloaded;
    public bool isIAP;
    public int equipmentSaveId;
    /// <summary>
    /// The fields below are runtime state, filled from save rather than from the inspector.
    /// </summary>
    [System.NonSerialized]
    public bool isUnlocked;
    [System.NonSerialized]
    public bool isLoaded;
    [System.NonSerialized]
    public bool reloadedByFreeTry;
    [System.NonSerialized]
    public int level;

}

public class WeaponManager : SingletonOverScenes<WeaponManager>
{
    public bool levelUpsAvailable;
    public WeaponData[] weapons;
    [HideInInspector]
    public int currentlySelectedWeapon;

    public void Load()
    {
        ResetReloads();
    }

    void Start()
    {
        Load();
        if (GameController.instance)
        {
            transform.SetParent(GameController.instance.transform);
        }
    }

    public void ResetReloads()
    {
        foreach (WeaponData data in weapons)
        {
            int weaponID = data.equipmentSaveId;
            if (data.alwaysReloaded)
            {
                data.isLoaded = true;
            }
            else
            {
                int weaponTries = Saving.GetValue<int>(SaveIDs.WEAPON_FREE_TRIES_ID + weaponID, 0);
                data.isLoaded = weaponTries > 0;
                data.reloadedByFreeTry = false;
            }

            data.level = Saving.GetValue<int>(SaveIDs.WEAPON_LEVEL_ID + weaponID, 1);
        }
    }
}
