/*
 * Holds a head equipment's skin color for the head loader. Setup moves the equipment hierarchy to
 * the UI or Default layer and resets the scale transform's local scale and position.
 */
using UnityEngine;

public class HeadEquipmentProperties : MonoBehaviour
{
    public Color skinColor;
    public Transform headScaleTransform;


    public void Setup(bool setToUiLayer)
    {
        LayerMask athleteHeadLayer = LayerMask.NameToLayer("UI");
        if (!setToUiLayer)
        {
            athleteHeadLayer = LayerMask.NameToLayer("Default");
        }

        headScaleTransform.gameObject.layer = athleteHeadLayer;
        // The array holds headScaleTransform itself plus its active descendants; inactive children
        // keep their layer.
        Transform[] equipmentPartsTransforms = headScaleTransform.gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < equipmentPartsTransforms.Length; i++)
        {
            equipmentPartsTransforms[i].gameObject.layer = athleteHeadLayer;
        }
        headScaleTransform.localScale = Vector3.one;
        headScaleTransform.localPosition = Vector3.zero;
    }
}
