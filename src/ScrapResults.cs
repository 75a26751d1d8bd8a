using UnityEngine;
using TMPro;

/// <summary>
/// Event-scene scrap result: adds the scrap picked this run to the saved total and offers the gift box once it is affordable.
/// </summary>
public class ScrapResults : MonoBehaviour
{
    public TextMeshPro pickedText;
    public TextMeshPro totalText;
    public AnimatedButton giftButton;
    public GiftView giftView;
    int savedPicked;

    public void Activate()
    {
        gameObject.SetActive(true);
        int picked = SingletonMonoBehaviour<EventController>.instance.scrapPicked;
        // Only what was picked since the last save is added, so a second call counts nothing twice.
        int total = Saving.GetValue<int>(SaveIDs.SCRAP, 0) + picked - savedPicked;
        savedPicked = picked;
        Saving.data.AddValue(SaveIDs.SCRAP, total);
        Saving.Save();

        pickedText.text = "+" + picked;
        totalText.text = total + "/" + GiftView.GIFT_COST;
        if (total >= GiftView.GIFT_COST)
        {
            giftButton.Activate(0.5f);
        }
        else
        {
            giftButton.gameObject.SetActive(false);
        }
    }

    public void OnGiftButton()
    {
        giftView.Activate();
    }

    public bool IsGiftViewOpen()
    {
        return giftView && giftView.gameObject.activeSelf;
    }
}
