/*
 * Chooses a blur level at start from a saved value: it assigns lowMaterial or highMaterial to
 * bgPlaneRenderer, or disables the component when blur is off. While enabled, the camera renders
 * into camRenderTexture and renderPlane is resized every frame to fill the main camera's view near
 * its far plane. Disabling hides the plane and sends the camera's output back to the screen.
 */
using UnityEngine;

public class BlurRenderTextureImageEffectNoBlit : MonoBehaviour {
    public Transform renderPlane;
    public RenderTexture camRenderTexture;
    Camera cam;


    public Material lowMaterial;
    public Material highMaterial;

    public Renderer bgPlaneRenderer;

    void Start()
    {
        int blur = 0;
        // The saved key "v" defaults to true; when it is true, the level is 1 or 2 depending on
        // DeviceIsLowGeneration.
        if (Saving.GetValue<bool>("v", true)) {
            if (DeviceIsLowGeneration ()) {
                blur = 1;
            } else {
                blur = 2;
            }
        }

        if (blur == 0) {
            // Setting enabled to false runs OnDisable, which hides the plane and clears the
            // camera's target texture.
            enabled = false;
        } else if (blur == 1) {
            bgPlaneRenderer.material = lowMaterial;
        } else if (blur == 2) {
            bgPlaneRenderer.material = highMaterial;
        }
    }
    bool DeviceIsLowGeneration(){
        bool isLowGeneration = false;
        // Returns true in every case, so an enabled setting always picks level 1 and lowMaterial.
        isLowGeneration = true;
        return isLowGeneration;
    }

    void OnEnable()
    {
        if (cam == null){  cam = GetComponent<Camera>(); }
        renderPlane.gameObject.SetActive(true);
        cam.targetTexture = camRenderTexture;
    }
    void OnDisable()
    {
        renderPlane.gameObject.SetActive(false);
        cam.targetTexture = null;
    }
    void LateUpdate()
    {
        cam.aspect = Camera.main.aspect;
 
        float planeZpos = Camera.main.farClipPlane - 1;
        float height = 2.0f * planeZpos * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = Camera.main.aspect * height;

        renderPlane.localPosition = new Vector3(0, 0, planeZpos);
        renderPlane.localScale = new Vector3(width, height, 1);
    }
}
