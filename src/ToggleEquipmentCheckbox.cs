/*
 * Shows which slot an equipment item fills by enabling one of the category boxes, and animates the
 * checkbox and box group in or out. Head uses box 0 and Outfit uses box 1. Every other category
 * uses box 2, except Gun, which shows no box and hides the whole object.
 */
using UnityEngine;

public class ToggleEquipmentCheckbox : MonoBehaviour {
    public Transform checkboxTransform;

    public GameObject[] categoryBoxes;
    public GameObject categoryBoxGroup;

    private int headIndex = 0;
    private int outfitIndex = 1;
    private int standardIndex = 2;

    public void SetCategory(EquipmentData data) {
        int chosenIndex = standardIndex;

        if (data.category == EquipmentData.Category.Outfit) {
            chosenIndex = outfitIndex;
        }
        else if (data.category == EquipmentData.Category.Head) {
            chosenIndex = headIndex;
        }
        else if (data.category == EquipmentData.Category.Gun) {
            // -1 matches no index, so the loop below turns every box off before the object is
            // deactivated.
            chosenIndex = -1;
        }

        for (int i = 0; i < categoryBoxes.Length; i++) {
            if (i == chosenIndex) {
                categoryBoxes[i].SetActive(true);
            }
            else {
                categoryBoxes[i].SetActive(false);
            }
        }

        if (chosenIndex == -1) {
            gameObject.SetActive(false);
        }
    }

    public void SetCheckboxState(bool isOn, bool animate = true) {
        // Cancelling both tweens first makes the latest call decide the final scale, even during a
        // running animation.
        LeanTween.cancel(checkboxTransform.gameObject);
        LeanTween.cancel(categoryBoxGroup);

        if (animate) {
            // Turning on uses slower elastic growth: 0.8 s for the checkbox and 0.4 s for the
            // boxes. Turning off is a quick ease-in shrink to zero.
            if (isOn) {
                LeanTween.scale(checkboxTransform.gameObject, Vector3.one, 0.8f).setEaseOutElastic();
                LeanTween.scale(categoryBoxGroup, Vector3.one, 0.4f).setEaseOutElastic();
            }
            else {
                LeanTween.scale(checkboxTransform.gameObject, Vector3.zero, 0.2f).setEaseInSine();
                LeanTween.scale(categoryBoxGroup, Vector3.zero, 0.1f).setEaseInSine();
            }
        }
        else {
            if (isOn) {
                checkboxTransform.localScale = Vector3.one;
                categoryBoxGroup.transform.localScale = Vector3.one;
            }
            else {
                checkboxTransform.localScale = Vector3.zero;
                categoryBoxGroup.transform.localScale = Vector3.zero;
            }
        }
    }

}
