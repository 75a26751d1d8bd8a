/*
 * Draws a two-point line between two championship buttons. Each LateUpdate places the ends just
 * above each button along its up axis and scales the width with the main camera's orthographic
 * size. SetupPath must be called first; until both buttons are set, nothing is positioned. An open
 * path uses a scrolling textured material, and AnimateInOut grows or shrinks the width through a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class ChampionshipPath : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public Material openPathMaterial;
    public Material closedMaterial;
    ChampionshipButton startButton;
    ChampionshipButton endButton;
    float t;
    bool isPathOpen;
    const float lineWidth = 0.03F;
    float currentLineWidth = lineWidth;
    float offsetFromButton  = 0.01f;

    public void SetupPath(ChampionshipButton startChampButton, ChampionshipButton endChampButton)
    {
        startButton = startChampButton;
        endButton = endChampButton;
        transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
    }

    public void SetPathState(bool isOpen)
    {
        if(isOpen)
        {
            lineRenderer.material = openPathMaterial;

            //we need to change texture scale and time for the animation
            var dist = Vector3.Distance(startButton.transform.position, endButton.transform.position);
            // Tiling grows by 10 repeats per world unit of length, so the texture density stays
            // the same on paths of any length; for example, a distance of 0.5 gives 5 repeats.
            lineRenderer.material.mainTextureScale = new Vector3(dist * 10f, 0f);

		}
        else
        {
            lineRenderer.material = closedMaterial;
        }
        isPathOpen = isOpen;
    }

    void LateUpdate()
    {
        if(startButton != null && endButton != null)
        {            
            Vector3 startPos = startButton.transform.position + startButton.transform.up * offsetFromButton;
            Vector3 endPos = endButton.transform.position + endButton.transform.up * offsetFromButton;
            lineRenderer.SetPosition(0, startPos);
            lineRenderer.SetPosition(1, endPos);
            // For example, an orthographic size of 5 with full width gives 5 × 0.03 = 0.15.
            lineRenderer.widthMultiplier = Camera.main.orthographicSize * currentLineWidth;
            if(isPathOpen)
            {
                // waves animation
                t+=Time.deltaTime;
                // The offset becomes more negative each frame, scrolling the texture along the
                // line. t is never reset, so reopening a path continues from the same phase.
                lineRenderer.material.mainTextureOffset = new Vector3(-t, 0f);
            }
        }
    }

    public void AnimateInOut(bool animateIn, float animationDuration)
    {
        // Stops a running width animation first, so two coroutines never write currentLineWidth at
        // once.
        StopAllCoroutines();

        var toValue = animateIn ? lineWidth : 0f;
        // Growing always takes 1 s; only shrinking uses the given duration.
        var duration = animateIn ? 1f : animationDuration;
        StartCoroutine(AnimateInOutRoutine(toValue, duration));
    }

    IEnumerator AnimateInOutRoutine(float toValue, float animationDuration)
    {
        // The width starts at 0 when growing and at full width when shrinking. On the last step t
        // can pass 1, but Lerp clamps it, so the width ends exactly at the target.
        var startValue = toValue > 0f ? 0f : lineWidth;
        var t = 0f;
        while(t <= 1f)
        {
            t += Time.deltaTime / animationDuration;
            currentLineWidth = Mathf.Lerp(startValue, toValue == 0f ? 0f : lineWidth, t);
            yield return null;
        }
    }
}
