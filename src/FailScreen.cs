using UnityEngine;

/// <summary>
/// Fail screen; starts inactive, and its active state tells EventController it is already shown.
/// </summary>
public class FailScreen : MonoBehaviour
{
    public GameObject failText;
    public AnimatedButton[] buttons;

    public void Activate()
    {
        gameObject.SetActive(true);
        failText.transform.localScale = Vector3.zero;
        LeanTween.scale(failText, Vector3.one, 0.5f).setEaseOutBack().setIgnoreTimeScale(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].Activate(0.3f + i * 0.1f);
        }
        SingletonOverScenes<MusicManager>.instance.FailPitchDown();
    }
}
