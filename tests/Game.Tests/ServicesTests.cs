/*
 * Tests the in-app purchase flow. A buy module is wired to a purchaser, a loader object and a
 * two-item equipment list, and is asked to buy an item. Purchases are then reported through the
 * purchaser's test hook. After each step the saved values are reloaded from the fresh save folder
 * and checked by key.
 */
using IAP;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    // With no store a purchase stays unpaid and nothing is saved; once the store reports it, the item is
    // saved as owned (a gun equipped with 5 tries, a consumable counted up).
    [Fact]
    public void ItemIsOwnedOnlyOnceTheStoreReportsThePurchase()
    {
        using (new FreshSave())
        {
            // The save ids 7 and 41 appear in the keys checked below: "e7" and "n7" for the gun,
            // "e41" and "u41" for the kit.
            var gun = new EquipmentData { IAPId = "gun", category = EquipmentData.Category.Gun, saveId = 7 };
            var kit = new EquipmentData { IAPId = "kit", saveId = 41, purchaseType = EquipmentData.PurchaseType.Consumable };
            var shop = new GameObject("Shop");
            var buy = shop.AddComponent<IAPBuyModule>();
            buy.purchaser = shop.AddComponent<Purchaser>();
            buy.iapLoader = new GameObject("Loader");
            buy.equipmentDataManager = ScriptableObject.CreateInstance<EquipmentDataManager>();
            buy.equipmentDataManager.loadedEquipments = new[] { gun, kit };
            EquipmentData bought = null;
            buy.OnBought = d => bought = d;

            buy.Buy("gun");
            Assert.False(buy.iapLoader.activeSelf);
            Assert.Null(bought);
            // Reloading before reading checks what was stored in the save folder, not only the
            // values held in memory.
            Saving.Load();
            Assert.Equal(EquipmentData.LOCKED, Saving.GetValue<int>("e7", 0));

            Purchaser.ReportPurchaseForTest("gun");
            Assert.Same(gun, bought);
            Purchaser.ReportPurchaseForTest("kit");
            // After two reports the consumable has a count of 2 under "u41" and stays UNLOCKED
            // rather than equipped.
            Purchaser.ReportPurchaseForTest("kit");
            Saving.Load();
            Assert.Equal(EquipmentData.EQUIPPED, Saving.GetValue<int>("e7", 0));
            Assert.Equal(5, Saving.GetValue<int>("n7", 0));
            Assert.Equal(1, Saving.GetValue<int>("l", 0));
            Assert.Equal(EquipmentData.UNLOCKED, Saving.GetValue<int>("e41", 0));
            Assert.Equal(2, Saving.GetValue<int>("u41", 0));
            Assert.Equal(3, Saving.GetValue<int>("k", 0));
        }
    }
}
