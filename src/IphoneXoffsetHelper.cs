/*
 * Shifts configured GUI groups by a fixed offset, only on an iPhone whose main camera aspect
 * exceeds 2. For each OffsetData, every current child of offsetTransform is moved under a new
 * intermediate group whose local position is the offset. Listed children are then shifted back by
 * the same amount so they stay where they were.
 */
using UnityEngine;

public class IphoneXoffsetHelper : MonoBehaviour {

    public OffsetData[] offsetNodes;

    [System.Serializable]
	public class OffsetData {
        public Transform offsetTransform;
        public Transform[] noOffsetChildTransforms;
        public Vector3 offset;
    }

    void Start() {
        if (Camera.main.aspect > 2 && Application.platform == RuntimePlatform.IPhonePlayer) {    
            OffsetGui();
        }        
    }

    void OffsetGui() {
        foreach(var data in offsetNodes) {
            SetGuiOffset(data);
        }
    }

    void SetGuiOffset(OffsetData data) {
        Transform guiGroup = data.offsetTransform;
        // Entries without a transform are skipped.
        if (guiGroup == null) return;
        // Children are copied into an array first because reparenting them changes childCount and
        // child order.
        Transform[] children = new Transform[guiGroup.childCount];
        for (int i = 0; i < children.Length; i++) {
            children[i] = guiGroup.GetChild(i);
        }
        GameObject offsetGroup = new GameObject("iPhineXoffsetGroup");
        offsetGroup.transform.parent = guiGroup;
        offsetGroup.transform.localPosition = Vector3.zero;
        offsetGroup.transform.localRotation = Quaternion.identity;
        // The group starts at the identity transform so reparented children keep their layout
        // until the offset is applied.
        offsetGroup.transform.localScale = Vector3.one;
        for (int i = 0; i < children.Length; i++) {
            children[i].parent = offsetGroup.transform;
        }

        offsetGroup.transform.localPosition = data.offset;

        if(data.noOffsetChildTransforms != null && data.noOffsetChildTransforms.Length > 0) {
            foreach(var trans in data.noOffsetChildTransforms) {
                // For a child under the group this cancels the shift: with offset (0,-1,0), local
                // (2,3,0) becomes (2,4,0), world (2,3,0) as before.
                trans.localPosition -= data.offset;
            }            
        }
    }
}
