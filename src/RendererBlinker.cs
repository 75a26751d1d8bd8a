using UnityEngine;

/// <summary>
/// Toggles the renderer: visible for visibleDuration, then hidden for invisibleDuration, repeating.
/// </summary>
public class RendererBlinker : MonoBehaviour
{
    public float visibleDuration, invisibleDuration;
    float totalDuration;
    Renderer ren;
    float timer;

    // Use this for initialization
    void Start()
    {
        ren = GetComponent<Renderer>();
        totalDuration = visibleDuration + invisibleDuration;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        // With 0.5 and 1.5, the cycle is 2 seconds and the renderer shows for its first 0.5.
        ren.enabled = timer % totalDuration <= visibleDuration;
    }
}
