/*
 * Fades one shader color property of this object's material toward inColor or outColor over
 * duration seconds. The object is activated first, and it is deactivated after a fade out
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShaderColorFadeInOut : MonoBehaviour
{
    public bool startOutColored;
    public Color outColor;
    public Color inColor;
    public string colorVarName = "_Color";
    public float duration;
    Renderer ren;

    void Awake()
    {
        ren = GetComponent<Renderer>();
        if (startOutColored)
            ren.material.SetColor(colorVarName, outColor);
    }

    public void SetToColor(Color toColor)
    {
        ren.material.SetColor(colorVarName, toColor);
    }

    public void Fade(bool fadeIn)
    {
        gameObject.SetActive(true);
        // Stopping the running fade lets the new fade start from whatever color is current.
        StopAllCoroutines();
        StartCoroutine(FadeRoutine(fadeIn ? inColor : outColor, !fadeIn));
    }

    IEnumerator FadeRoutine(Color toColor, bool deactivate)
    {
        // Starting from the current color lets an interrupted fade continue without a jump. With a
        // duration of zero the loop never runs, so the color stays unchanged.
        Color currentColor = ren.material.GetColor(colorVarName);
        float timer = 0f;
        while(timer < duration)
        {
            timer += Time.deltaTime;
            Color c = Color.Lerp(currentColor, toColor, Mathf.Clamp01(timer / duration));
            ren.material.SetColor(colorVarName, c);
            yield return null;
        }
        if (deactivate)
            gameObject.SetActive(false);
    }
}
