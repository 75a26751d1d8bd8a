/*
 * Starts in-app purchases through a Purchaser and applies the result to saved equipment data. Buy
 * shows a loader and requests the product. The static Purchaser events, subscribed only while this
 * component is enabled, hide the loader again on success or failure. On success a purchase counter
 * is incremented and reported to Unity Analytics, the matching equipment is marked owned in
 * Saving, and OnBought is raised after Saving.Save.
 */
using UnityEngine;
using IAP;
using System;
using System.Collections.Generic;

public class IAPBuyModule : MonoBehaviour {

    public Action<EquipmentData> OnBought;
    public Purchaser purchaser;
    public GameObject iapLoader;
    public bool loaderIsPrefab;
    public EquipmentDataManager equipmentDataManager;

    void Awake() {
        // When loaderIsPrefab is set the field holds a prefab, so it is replaced by an instance
        // parented here at the local origin.
        if(loaderIsPrefab) {
            iapLoader = Instantiate(iapLoader, transform);
            iapLoader.transform.localPosition = Vector3.zero;
        }
    }

    void OnEnable () {
        // Subscribing here and unsubscribing in OnDisable keeps a disabled module from reacting to
        // purchase events.
        Purchaser.OnProductPurchased += OnBuyResponse;
        Purchaser.OnPurchaseFail += OnBuyFail;
	}

    void OnDisable() {
        Purchaser.OnProductPurchased -= OnBuyResponse;
        Purchaser.OnPurchaseFail -= OnBuyFail;
    }

    public void Buy(string productId) {
        iapLoader.SetActive(true);
        purchaser.BuyProductID(productId);
    }

    void OnBuyResponse(string productId) {
        iapLoader.SetActive(false);

        //Analytics event track
        int purchaseCount = Saving.GetValue<int>("k", 0);
        purchaseCount++;
        Saving.data.AddValue("k", purchaseCount);
        UnityEngine.Analytics.Analytics.CustomEvent("iapPurchased", new Dictionary<string, object> { { "purchaseCount", purchaseCount } });

        BuyItem(productId);
    }

    void BuyItem(string productId) {
        EquipmentData boughtEquipment = null;
        // The loop does not break, so when several items share the product id the last one in
        // loadedEquipments is used.
        foreach(var data in equipmentDataManager.loadedEquipments) {
            if(data.IAPId == productId) {
                boughtEquipment = data;
            }
        }


        // Guns get activeStatus 2 and every other category 1; the same value is saved under "e"
        // plus saveId.
        int status = boughtEquipment.category == EquipmentData.Category.Gun ? 2 : 1;
        boughtEquipment.activeStatus = status;
        Saving.data.AddValue("e" + boughtEquipment.saveId, status);
        WeaponBuySettings(boughtEquipment);

        if (boughtEquipment.purchaseType == EquipmentData.PurchaseType.Consumable) {
            // Consumables also count each purchase under "u" plus saveId, so a stored 2 becomes 3.
            int count = Saving.GetValue<int>("u" + boughtEquipment.saveId, 0);
            count++;
            Saving.data.AddValue("u" + boughtEquipment.saveId, count);
        }

        Saving.Save();

        if (OnBought != null) {
            OnBought(boughtEquipment);
        }
    }

    /// <summary>
    /// For guns only, increments the total under "l" and sets that gun's "n" entry to 5; it never
    /// calls Saving.Save, so the caller must save afterwards.
    /// </summary>
    public static void WeaponBuySettings(EquipmentData data) {
        if (data.category == EquipmentData.Category.Gun) {
            int totalGuns = Saving.GetValue<int>("l", 0);
            totalGuns++;
            Saving.data.AddValue("l", totalGuns);

            int inventory = 5;
            Saving.data.AddValue("n" + data.saveId.ToString(), inventory);
        }
    }

    void OnBuyFail(string productId) {
        iapLoader.SetActive(false);
        Debug.LogWarning("Purchase failed of " + productId);
    }
}
