/*
 * Keeps the authored item list, drops items flagged unavailable, and restores each item's status
 * from saved values keyed "e" plus saveId. Load must run before any lookup, because it builds the
 * per-category lists that the getters index into. Equipping goes through
 * EquipThisCategorizedObject, which keeps at most one item equipped per category (Category.None
 * excepted) and saves once at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentDataManager : ScriptableObject
{
    /// <summary>
    /// Fixed saveIds that other classes compare against; EquipmentView uses GUNTWEAKKIT_ID to find
    /// the gun kit slot.
    /// </summary>
    public const int PIGGYBANK_ID = 39;
    public const int REMOVEADS_ID = 40;
    public const int GUNTWEAKKIT_ID = 41;

    [Header("SaveIds are automatically set on Play!")]
	[SerializeField]
	private EquipmentData[] equipmentDatas;

    [NonSerialized]
    public EquipmentData[] loadedEquipments;
    [NonSerialized]
    private Dictionary<EquipmentData.Category, List<EquipmentData>> equipmentByCategory;


    public void Load()
    {
        // Filtering happens only on the first load. Later calls keep the same filtered array and
        // only refresh the statuses.
        if (loadedEquipments == null || loadedEquipments.Length <= 0)
        {
            loadedEquipments = equipmentDatas;
            RemoveNotAvailableEquipments();
        }

        bool hasNotEquipmentByCategory = equipmentByCategory == null;
        if(hasNotEquipmentByCategory)
        {
            equipmentByCategory = new Dictionary<EquipmentData.Category, List<EquipmentData>>();
        }

        foreach (EquipmentData data in loadedEquipments)
        {
            data.activeStatus = Saving.GetValue<int>("e" + data.saveId, EquipmentData.LOCKED);

            // When nothing was saved, an AlwaysUnlocked item reports UNLOCKED in memory, but that
            // status is not written to the save.
            if(data.purchaseType == EquipmentData.PurchaseType.AlwaysUnlocked && data.activeStatus == EquipmentData.LOCKED)
            {
                data.activeStatus = EquipmentData.UNLOCKED;
            }

            // Items are grouped only on the call that created the dictionary, so repeated loads
            // never add duplicates.
            if(hasNotEquipmentByCategory)
            {
                if (!equipmentByCategory.ContainsKey(data.category))
                {
                    equipmentByCategory.Add(data.category, new List<EquipmentData>());
                }
                equipmentByCategory[data.category].Add(data);
            }
        }
    }

    void RemoveNotAvailableEquipments()
    {
        List<EquipmentData> dataList = new List<EquipmentData>(loadedEquipments);
        int count = dataList.Count;
        // Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
        for (int i = count - 1; i >= 0; i--)
        {
            if(dataList[i].notAvailableInThisVersion)
            {
                dataList.RemoveAt(i);
            }
        }

        loadedEquipments = dataList.ToArray();
    }

	public EquipmentData GetEquippedItem(EquipmentData.Category category)
	{
        // Throws KeyNotFoundException if no loaded item has this category.
        List<EquipmentData> dataList = equipmentByCategory[category];

        foreach (EquipmentData data in dataList)
        {
            if(data.activeStatus == EquipmentData.EQUIPPED)
            {
                return data;
            }
        }

        return null;
	}

	public void EquipThisCategorizedObject(EquipmentData data, bool isEquipped = true)
	{
        data.activeStatus = isEquipped ? EquipmentData.EQUIPPED : EquipmentData.UNLOCKED;
        Saving.data.AddValue("e" + data.saveId, data.activeStatus);
        
		// Equipping an item unequips the others in its category, while unequipping just sets
		// UNLOCKED. Every changed status is written before the single Saving.Save call.
		if (isEquipped && data.category != EquipmentData.Category.None)
		{
			//Find all equipped objects belonging to category of object, and set them to false
            List<EquipmentData> dataList = equipmentByCategory[data.category];
            foreach (EquipmentData eData in dataList)
            {
                if(eData != data)
                {
                    if(eData.activeStatus == EquipmentData.EQUIPPED)
                    {
                        eData.activeStatus = EquipmentData.UNLOCKED;
                        Saving.data.AddValue("e" + eData.saveId, eData.activeStatus);
                    }
                }
            }
        }
		Saving.Save();
    }

    public EquipmentData GetItemFromCategory(int saveId, EquipmentData.Category category)
    {
        List<EquipmentData> dataList = equipmentByCategory[category];
        foreach (EquipmentData eData in dataList)
        {
            if (eData.saveId == saveId)
            {
                return eData;
            }
        }

        // Logs an error and returns null when the category exists but no item in it has this
        // saveId.
        Debug.LogError("No equipment with saveId " + saveId + " in category " + category);

        return null;
    }

	public void ClearStatuses()
	{
		foreach (EquipmentData data in loadedEquipments)
		{
            // Sets every status to 0, which is LOCKED, in memory only. Nothing is saved.
            data.activeStatus = 0;
		}
	}
}
