using UnityEngine;

/// <summary>
/// Replay button of the event HUD; with no recording service here it is only hidden during the run and shown after it.
/// </summary>
public class ReplayRecorderButton : SingletonMonoBehaviour<ReplayRecorderButton>
{
    public GameObject button;

    protected override void OnAwake()
    {
        button.SetActive(false);
    }

    public void ShowAfterEvent()
    {
        button.SetActive(true);
    }
}
