using UnityEngine;

/// <summary>
/// Success screen of a daily championship event: stores the event as cleared (-1) and shows itself.
/// </summary>
public class DailyChallengeSuccess : MonoBehaviour
{
    public AnimatedButton[] buttons;

    public void Activate()
    {
        Course.SaveAttemptsForCurrent(-1);
        gameObject.SetActive(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].Activate(0.3f + i * 0.1f);
        }
        SingletonOverScenes<MusicManager>.instance.Stop();
    }
}
