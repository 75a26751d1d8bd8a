/*
 * Accumulates elapsed time while enabled and shows it as monospaced TextMeshPro text. Start
 * disables the component, so timing begins only when something enables it.
 */
using UnityEngine;
using TMPro;

public class Timer : MonoBehaviour {

    public TextMeshPro text;
    public float monospacing = 0.9f;

    public float time { get; private set; }

    void Start() {
        enabled = false;
        Render();
    }

    void Update() {
        time += Time.deltaTime;
        Render();
    }

    void Render() {
        // Invariant culture keeps the mspace value with a dot as the decimal separator.
        text.text = "<mspace=" + monospacing.ToString(System.Globalization.CultureInfo.InvariantCulture) + ">" + ConvertToReadable(time) + "</mspace>";
    }

    public static string ConvertToReadable(float seconds) {
        // Example: 12.345 s gives 1234 % 100 = 34, shown as "12:34"; the second field is
        // hundredths.
        int milliSeconds = (int)(seconds * 100f) % 100;
        int convertedSeconds = (int)seconds;

        return string.Format("{0}:{1:00}", convertedSeconds, milliSeconds);
    }
}
