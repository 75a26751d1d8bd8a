/*
 * Shop slot that shows one EquipmentData. Init loads and places its 3D model and caches the store
 * price, and SetLoadedVisual picks the lock, counter and checkbox states from the saved status.
 * Presses are forwarded to EquipmentView, and the highlight callback animates the model on every
 * update.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

public class EquipmentItem : SliderMenuItem
{
	public const string EQUIPMENT_RESOURCE_FOLDER = "Equipment/";

	public Action<EquipmentItem> OnPushed;

	[NonSerialized] public EquipmentData data;

	private Transform loadedResource;
	public ToggleEquipmentCheckbox checkbox;
	public ButtonNotification lockedNotification;
	public TextMeshPro consumableCounter;

    /// <summary>
    /// -1 means the item is not unlocked by reaching a level; any value of 0 or above counts as a
    /// level unlock.
    /// </summary>
    public int unlocksAtLevel { get; private set; }
    public bool IsLevelUnlock()
    {
        return unlocksAtLevel >= 0;
    }

    public Transform contentGroup;
    private Camera guiCamera;
    public SetLockVisuals lockedVisualsScript;

    public void Init(EquipmentData data, Camera cam, int unlocksAtLevel = -1)
	{
        this.data = data;
        guiCamera = cam;

        // Sets the color of the checkbox
        checkbox.SetCategory(data);

		// The prefab path is "Equipment/" followed by data.resource. The model is parented to
		// contentGroup and centred on it.
		Transform loadResource = Resources.Load<Transform>(EQUIPMENT_RESOURCE_FOLDER + data.resource);

		loadedResource = Instantiate(loadResource, contentGroup) as Transform;
		loadedResource.localPosition = Vector3.zero;

        AthleteOutfitAppearance outfitAppearance = loadedResource.GetComponent<AthleteOutfitAppearance>();
        if (outfitAppearance != null)
        {
            outfitAppearance.LoadOutfit(data.resource);
        }

		Reload();

        // This is set after Reload, which is fine because SetLoadedVisual never reads
        // unlocksAtLevel.
        this.unlocksAtLevel = unlocksAtLevel;

        // Level-unlock and always-unlocked items are marked as not giftable. Other items fetch the
        // localized price only while IAPprice on the shared EquipmentData is empty.
        if (IsLevelUnlock() || data.purchaseType == EquipmentData.PurchaseType.AlwaysUnlocked)
        {
            data.canBeGift = false;
        }
        else if(string.IsNullOrEmpty(data.IAPprice))
        {
            Product product = EquipmentView.instance.buyModule.purchaser.GetProduct(data.IAPId);
            if (product != null)
            {
                data.IAPprice = product.metadata.localizedPriceString;
            }
        }
    }

	public void Reload()
	{
		SetLoadedVisual();
	}

    public void SetLoadedVisual()
    {
        bool consumable = data.purchaseType == EquipmentData.PurchaseType.Consumable;

        int cCount = 0;
        if(consumable)
        {
            // Consumables track an owned count under "u" plus saveId instead of using
            // activeStatus.
            cCount = Saving.GetValue<int>("u" + data.saveId, 0);
        }

        // Example: a consumable with count 3 shows "x 3" and unlocked visuals with the checkbox
        // off; with count 0 it shows locked visuals and no counter.
        bool isLocked = (consumable && cCount == 0);

        consumableCounter.gameObject.SetActive(consumable && cCount > 0);

        lockedVisualsScript.SetLockState(loadedResource.gameObject, isLocked || (!consumable && data.activeStatus == EquipmentData.LOCKED));

        if (consumable)
        {
            checkbox.SetCheckboxState(false, false);

            lockedNotification.SetState(isLocked, false);
            consumableCounter.text = "x " + cCount;
        }
        else
        {
            if (data.activeStatus == EquipmentData.LOCKED)
            {
                // Locked visual
                checkbox.SetCheckboxState(false, false);

                lockedNotification.SetState(true, false);
            }
            else
            {
                lockedNotification.SetState(false, true);

                bool isEquiped = data.activeStatus == EquipmentData.EQUIPPED;
                checkbox.SetCheckboxState(isEquiped, true);
            }
        }
    }

    public void OnPushedButton()
    {
        EquipmentView.instance.PressItem(this);
    }

    protected override void OnHighlightedUpdate(bool isHighlighted)
    {
        float speed = 2f;
        float wiggle = 2f * Mathf.Sin(Time.time * speed);
        float wiggle2 = 10f * Mathf.Sin(Time.time * speed - 0.5f);

        float bob = 0.3f * Mathf.Sin(Time.time * speed + 0.5f);

        // The highlighted item gets the full wiggle, a fixed tilt of -20 and 20 degrees and a bob
        // of 0.3. Other items use half the wiggle and no bob.
        if (isHighlighted)
        {
            contentGroup.transform.localRotation = Quaternion.Euler(0f, 0f, wiggle) * Quaternion.Euler(wiggle2, 0f, 0f) * Quaternion.Euler(-20f, 0f, 0f) * Quaternion.Euler(0f, 20f, 0f);
            contentGroup.transform.localPosition = new Vector3(0f, bob, 0f);
        }
        else
        {
            float heading = 0f;
            if(guiCamera != null)
            {
                // Maps the slot's viewport x, from 0 to 1, to a heading from 90 to -90 degrees. At
                // x 0.75 the heading is -45, and at the centre it is 0.
                heading = 90f * ((guiCamera.WorldToViewportPoint(iconHolder.transform.position).x - 0.5f) * 2f);
                heading *= -1f;
            }
            contentGroup.transform.localRotation = Quaternion.Euler(0f, 0f, wiggle / 2f) * Quaternion.Euler(wiggle2 / 2f, 0f, 0f) * Quaternion.Euler(0f, heading, 0f);
        }
    }
}
