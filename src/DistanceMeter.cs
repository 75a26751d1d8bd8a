/*
 * Holds a text string; the property setter only routes through SetText, which stores the value.
 */
using UnityEngine;

public class DistanceMeter : MonoBehaviour {

    private string _text;
	public string text {
        set {
            SetText(value);
        }
        get {
            return _text;
        }
    }

    void SetText(string text) {
        _text = text;
    }
}
