/*
 * Animates a sprite sheet on a renderer by scaling the main texture down to one grid cell and
 * moving its offset to the chosen cell. Start sets the tiling and shows startFrame. SetFrame,
 * ResetToStartFrame and StartAnimation each stop any running coroutine first, so only one of them
 * drives the offset at a time. A playing animation steps through its frames array and waits each
 * frame's duration before the next.
 */
using UnityEngine;
using System.Collections;

public class AnimateTetureSheet : MonoBehaviour {
    public Renderer objectRenderer;
    Vector2 materialTileing;

    public int startFrame;
    public Vector2 uvGridSize = new Vector2(1, 1);

    [System.Serializable]
    public class FrameData
    {
        public int frameIndex;
        public float duration = 0.1f;
    }

    [System.Serializable]
    public class TextureAnimation
    {
        public bool loop;
        public FrameData[] frames;
    }

    public TextureAnimation countdownAnimation;
    public TextureAnimation shootAnimation;
    public TextureAnimation round1Animation;
    public TextureAnimation round2Animation;

    void Start ()
    {
             // Tiling is the reciprocal of the grid size: a 4x2 grid gives a scale of (0.25, 0.5),
             // so one cell fills the surface.
             materialTileing = new Vector2(1/uvGridSize.x , 1/uvGridSize.y);
        objectRenderer.material.SetTextureScale("_MainTex", materialTileing);
        SetFrameTextureOffset(startFrame);
    }

    public void ResetToStartFrame(){
        StopAllCoroutines();
        SetFrameTextureOffset(startFrame);
    }
    public void SetFrame(int frameIndex)
    {
        StopAllCoroutines();
        SetFrameTextureOffset(frameIndex);
    }
    public void StartAnimation(TextureAnimation textureAnimation)
    {
        StopAllCoroutines();
        StartCoroutine(PlayAnimationCoroutine(textureAnimation));
    }

    IEnumerator PlayAnimationCoroutine(TextureAnimation textureAnimation)
    {
        // frames must hold at least one entry, because index 0 is read before the length is
        // compared.
        int i = 0;
        while(true){
            SetFrameTextureOffset(textureAnimation.frames[i].frameIndex);
            yield return new WaitForSeconds(textureAnimation.frames[i].duration);

            i++;
            // A non-looping animation ends here and leaves its last frame showing.
            if (i == textureAnimation.frames.Length)
            {
                if (textureAnimation.loop){
                    i = 0;
                }
                else{
                    yield break;
                }
            }
        }
    }
    /// <summary>
    /// Frames are counted left to right, starting at the top row and moving down a row after each
    /// full row.
    /// </summary>
    void SetFrameTextureOffset(int frameIndex)
    {
        //Calculate the offset of the texture by going through the grid.
        float u = 0;
        float v = 1f / uvGridSize.y;
        // vStart begins at the top row's offset; with 2 rows, v is 0.5 and vStart is 0.5.
        float vStart = v * (uvGridSize.y-1);

        // For frame 5 in a 4x2 grid, u reaches 4 on the fourth step and wraps to 0 while vStart
        // drops from 0.5 to 0. One more step leaves u at 1, so the offset is (0.25, 0).
        for (int i = 0; i < frameIndex; i++){
            u++;
            if (u > uvGridSize.x - 1){
                u = 0;
                vStart -= v;
            }
        }

        u /= uvGridSize.x;
        Vector2 texOffset = new Vector2(u, vStart);

        //Set the calculated offset.
        objectRenderer.material.SetTextureOffset("_MainTex", texOffset);
    }
}
