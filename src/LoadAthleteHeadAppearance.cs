/*
 * Replaces the athlete's head with a prefab loaded from Resources under Equipment/ plus the given
 * name. It destroys every current child of headInstanceGroup and instantiates the new head there
 * with a reset local transform. Its HeadEquipmentProperties then sets the layers and supplies the
 * skin color.
 */
using UnityEngine;

public class LoadAthleteHeadAppearance : MonoBehaviour
{
    public bool setToUiLayer;
	public Renderer skinRenderer;
    public Transform headInstanceGroup;

    private GameObject headObject;


    public void LoadHead(string headResourceName = "")
    {
        if (string.IsNullOrEmpty(headResourceName))
        {
            return;
        }

        // Remove the old head
        if (headInstanceGroup.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during the
            // loop and every child is visited.
            for (int i = 0; i < headInstanceGroup.childCount; i++)
            {
                Destroy(headInstanceGroup.GetChild(i).gameObject);
            }
        }
        headObject = null;

        headObject = Instantiate(Resources.Load("Equipment/" + headResourceName)) as GameObject;
        // Parenting after Instantiate keeps the world transform, so local rotation, scale and
        // position are reset next.
        headObject.transform.parent = headInstanceGroup;
        headObject.transform.localRotation = Quaternion.identity;
        headObject.transform.localScale = Vector3.one;
        headObject.transform.localPosition = Vector3.zero;

        // Decorate athlete head with setup from the head equipment:
        HeadEquipmentProperties headEquipmentProperties = headObject.GetComponent<HeadEquipmentProperties>();
        if (headEquipmentProperties)
        {
            headEquipmentProperties.Setup(setToUiLayer);
            skinRenderer.material.color = headEquipmentProperties.skinColor;
        }
        else
        {
            // Without the component the head keeps its prefab layers and the skin color is left
            // unchanged.
            Debug.Log("<color=red>No HeadEquipmentProperties script found on head resource!</color> " + headObject.name);
        }
    }
}
