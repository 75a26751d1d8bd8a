/*
 * Plain serializable record for one shop item: the authored fields, plus a runtime status and a
 * localized price that EquipmentDataManager and EquipmentItem fill in.
 */
using TMPro;
using System;
using UnityEngine;

[Serializable]
public class EquipmentData
{
	public string name;

	[TextArea]
	public string description;
	public string IAPId;

	public string resource;

	public Category category;

	
	public enum Category
	{
		None,
		Head,
		Outfit,
		Gun,
		Scope
	}
	
	[ReadOnly]
	public int saveId = -1;


    public const int LOCKED = 0;
    public const int UNLOCKED = 1;
    public const int EQUIPPED = 2;

    /// <summary>
    /// Holds LOCKED, UNLOCKED or EQUIPPED. It is not serialized, so every load reads it back from
    /// saved values.
    /// </summary>
    [NonSerialized] public int activeStatus = LOCKED;

    [NonSerialized]
    public string IAPprice;

    public enum PurchaseType
    {
        NonConsumable,
        Consumable,
        AlwaysUnlocked
    }

    public bool canBeGift = true;

    public bool notAvailableInThisVersion;

    public PurchaseType purchaseType = PurchaseType.NonConsumable;
}
