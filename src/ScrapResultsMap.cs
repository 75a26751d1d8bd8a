using System.Collections;
using UnityEngine;

/// <summary>
/// The map's scrap counter: counts added scrap up and, once a gift can be paid, opens the gift view when tapped.
/// </summary>
public class ScrapResultsMap : MonoBehaviour
{
    public NorreTo.Button button;
    public GiftView giftView;
    public float countDuration = 0.5f;

    void Start()
    {
        button.OnButton += OnButton;
        giftView.OnBoughtGift += OnBoughtGift;
    }

    void OnButton(bool down, NorreTo.Button sender)
    {
        if (!down && Saving.GetValue<int>("b", 0) >= GiftView.GIFT_COST)
        {
            giftView.Activate(null, SingletonMonoBehaviour<MapController>.instance.guiCamera);
        }
    }

    void OnBoughtGift(EquipmentData data)
    {
        StopAllCoroutines();
        SetText(Saving.GetValue<int>("b", 0));
    }

    public bool IsGiftViewOpen()
    {
        return giftView.gameObject.activeSelf;
    }

    public void CountUp(int startValue, int amount, float delay)
    {
        StopAllCoroutines();
        StartCoroutine(CountUpRoutine(startValue, amount, delay));
    }

    IEnumerator CountUpRoutine(int startValue, int amount, float delay)
    {
        SetText(startValue);
        // The delay lets the flying scrap reach the counter before it starts counting.
        yield return new WaitForSeconds(delay);
        for (float t = 0f; t < 1f; t += Time.deltaTime / countDuration)
        {
            SetText(startValue + Mathf.RoundToInt(amount * t));
            yield return null;
        }
        SetText(startValue + amount);
    }

    void SetText(int scrap)
    {
        SingletonMonoBehaviour<MapController>.instance.scrapCounter.text = scrap + "/" + GiftView.GIFT_COST;
    }
}
