/*
 * Blurs the camera's final image by copying it into a temporary texture of textureResolution size,
 * running it through effectMaterial Iterations times, and copying the result to the destination.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]

public class BlurImageEffect : MonoBehaviour {
	public Material effectMaterial;
	[RangeAttribute (0,10)]
	public int Iterations;

	public Vector2 textureResolution = new Vector2 (512,256);
	void OnRenderImage (RenderTexture src, RenderTexture dst) {
		int rtW = (int)(textureResolution.x);
		int rtH = (int)(textureResolution.y);
		RenderTexture buffer = RenderTexture.GetTemporary(rtW,rtH);
		Graphics.Blit(src,buffer);
		for(int i = 0; i < Iterations; i++){
			RenderTexture rt = RenderTexture.GetTemporary(rtW,rtH);
			Graphics.Blit(buffer,rt,effectMaterial);
			// Each pass's input is released once it has been read, so only one temporary texture
			// is held between passes.
			RenderTexture.ReleaseTemporary(buffer);
			buffer = rt;
		}
		Graphics.Blit(buffer,dst);
		RenderTexture.ReleaseTemporary(buffer);
	}
}
