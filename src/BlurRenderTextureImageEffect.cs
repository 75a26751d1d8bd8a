/*
 * Renders the camera into camRenderTexture and blurs that texture in place after each render,
 * while keeping renderPlane sized to the main camera's view. OnPreRender sets the camera's target
 * to the texture. OnPostRender clears the target and then blurs, so each blur works on a finished
 * frame.
 */
using UnityEngine;

public class BlurRenderTextureImageEffect: MonoBehaviour {
    public Transform renderPlane;
    public RenderTexture camRenderTexture;
    public Material blitMaterial;
    Camera cam;

    [RangeAttribute(0, 10)]
    public int blitIterations = 2;

    void OnEnable()
    {
        if (cam == null){ cam = GetComponent<Camera>(); }
        renderPlane.gameObject.SetActive(true);
    }
    void OnDisable()
    {
        renderPlane.gameObject.SetActive(false);
    }
    void OnPreRender()
    {
        cam.targetTexture = camRenderTexture;
    }
    void OnPostRender()
    {
        cam.targetTexture = null;
        // One temporary texture, the same size as the target, is reused for every pass and
        // released after the loop.
        RenderTexture temp = RenderTexture.GetTemporary(camRenderTexture.width, camRenderTexture.height);
        for (int i = 0; i < blitIterations; i++)
        {
            // Blurred into a temporary texture and copied back, blitIterations times.
            Graphics.Blit(camRenderTexture, temp, blitMaterial);
            Graphics.Blit(temp, camRenderTexture);
        }
        RenderTexture.ReleaseTemporary(temp);
    }
    void LateUpdate()
    {
        UpdatePlaneTransform();
    }
    void UpdatePlaneTransform()
    {
        cam.aspect = Camera.main.aspect;
        float planeZpos = Camera.main.farClipPlane - 1;
        // Frustum height at distance d is 2·d·tan(fov/2); a far plane of 1000 and a fov of 60 give
        // d=999 and a height of about 1153.5.
        float height = 2.0f * planeZpos * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = Camera.main.aspect * height;

        // planeZpos is one unit short of the main camera's far clip distance, and the plane is
        // scaled to that view's full width and height.
        renderPlane.localPosition = new Vector3(0, 0, planeZpos);
        renderPlane.localScale = new Vector3(width, height, 1);
    }
}
