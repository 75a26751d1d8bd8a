/*
 * Shows a qualification value as text and can move a box to a position measured from the hierarchy
 * root.
 */
using UnityEngine;
using TMPro;

public class QualificationDisplay : MonoBehaviour {

    public TextMeshPro text;
    public GameObject box;
    public GameObject backPanel;

    public void SetQualification(float value) {
        // The float is formatted with ToString under the current culture.
        SetQualification(value.ToString());
    }

    public void SetQualification(string value) {
        gameObject.SetActive(true);
        text.text = value;
    }

    public void AppearAt(Vector3 position) {
        // Reparents the box to the hierarchy root so its position is measured from there.
        box.transform.parent = transform.root;
        box.transform.localScale = Vector3.one;
        box.transform.localPosition = new Vector3(box.transform.localPosition.x, box.transform.localPosition.y, position.z);
        // Only world y is tweened; when the tween completes, FixPosition sets the box to root
        // position plus the given offset on all axes.
        LeanTween.moveY(box, transform.root.position.y + position.y, 0.3f).setEaseOutExpo().setOnComplete(() => FixPosition(position));

        var scale = backPanel.transform.localScale;
        scale.x = 0.569f;
        backPanel.transform.localScale = scale;
    }

    void FixPosition(Vector3 position) {
        box.transform.position = transform.root.position + position;
    }
}
