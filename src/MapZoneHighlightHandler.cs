/*
 * Highlights a zone of country renderers on a world map. HighlightCountries swaps in the highlight
 * material, shows each country's extrude child and raises the countries; RemoveHighlight restores
 * the default material and lowers them. Both run ExtrudeRoutine, which also fades the shared
 * country, highlight, extrude and water colours, with pro mode picking alternate colours. A zone
 * being lowered is remembered so a new highlight can put it down at once, and OnDisable writes the
 * material colours back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapZoneHighlightHandler : MonoBehaviour
{
    public Transform[] mapContinents;
    public Material defaultCountriesMaterial;
    public Material highlightCountriesMaterial;
    public Material extrudeMaterial;
    public Color extrudeColor;

    public AnimationCurve extrudeCurve;

    [Header("Pro mode")]
    public MeshRenderer waterRenderer;
    public Color normalWaterColor, proWaterColor, proExtrudeColor, countriesDefaultColor, countriesProColor;

    public ParticleSystem waterParticleSystem;

    private bool setupDone;

    private Color highlightEditorColor;

    /// <summary>
    /// Countries of the last removed zone, kept until a new highlight snaps them down; null when
    /// none are pending.
    /// </summary>
    private Renderer[] loweringCountries;
    private Transform loweringChampionshipHolder;

    void Start()
    {
        if (!setupDone) Setup();
    }

    void Setup()
    {
        if (setupDone) return;

        highlightEditorColor = highlightCountriesMaterial.color;

        List<Renderer> allContinents = new List<Renderer>();
        for (int i = 0; i < mapContinents.Length; i++)
        {
            for (int j = 0; j < mapContinents[i].childCount; j++)
            {
                allContinents.Add(mapContinents[i].GetChild(j).GetComponent<Renderer>());
                // Every country starts with its extrude child hidden; the public methods also call
                // Setup, so it runs even if they are called before Start.
                ShowHideExtrudeObject(mapContinents[i].GetChild(j).transform, false);
            }
        }



        setupDone = true;
    }

    public void HighlightCountries(Renderer[] zoneCountries, Transform championshipHolder, Color zoneColor, bool animate = true, bool proMode = false, bool delay = true)
    {
        if (!setupDone) Setup();

        if (proMode) zoneColor = proExtrudeColor;
        for (int i = 0; i < zoneCountries.Length; i++)
        {
            zoneCountries[i].material = highlightCountriesMaterial;
            ShowHideExtrudeObject(zoneCountries[i].transform, true);
        }
        highlightCountriesMaterial.color = zoneColor;
        extrudeMaterial.color = zoneColor * extrudeColor;
        // Only one extrude animation may run at a time, otherwise two routines would fight over
        // the same positions and material colours; a zone still being lowered is put down at once.
        StopAllCoroutines();
        // With animate false, this lowering pass finishes inside StartCoroutine, before the new
        // routine reads the material colours.
        if (loweringCountries != null) StartCoroutine(ExtrudeRoutine(loweringCountries, loweringChampionshipHolder, 0f, 1f, false));
        loweringCountries = null;
        StartCoroutine(ExtrudeRoutine(zoneCountries, championshipHolder, 0.2f, 2f, animate, proMode, delay));
    }

    IEnumerator ExtrudeRoutine(Renderer[] zoneCountries, Transform championshipHolder, float amount, float duration, bool animate = true, bool proColor = false, bool delay = true)
    {
        // setup

        Vector3[] startPos = new Vector3[zoneCountries.Length];
        for (int i = 0; i < zoneCountries.Length; i++)
        {
            // When raising, every country starts from y 0; when lowering, it starts from its
            // current height.
            startPos[i] = zoneCountries[i].transform.localPosition;
            if (amount > 0) startPos[i].y = 0f;
        }

        float[] lerpSpeed = new float[zoneCountries.Length];
        for (int i = 0; i < lerpSpeed.Length; i++)
        {
            // Each country gets its own rate and reaches the curve's end at t = 1/rate. For
            // example, rate 4 finishes after a quarter of the duration, which staggers the motion.
            lerpSpeed[i] = Random.Range(1f, 4f);
        }

        championshipHolder.localPosition = new Vector3(0, amount, 0f);

        //Set start colors
        ParticleSystem.MainModule particleMainSetting = waterParticleSystem.main;
        Color particleColor = proColor ? countriesProColor : countriesDefaultColor;
        particleMainSetting.startColor = particleColor;

        Color defaultStartColor = defaultCountriesMaterial.color;
        Color defaultTargetColor = (proColor) ? countriesProColor : countriesDefaultColor;
        Color highlightStartColor = highlightCountriesMaterial.color;
        Color highlightTargetColor = highlightStartColor;
        Color extrudeStartColor = extrudeMaterial.color;
        Color extrudeTargetColor = extrudeStartColor;
        Color waterStartColor = waterRenderer.material.color;
        Color waterTargetColor = (proColor) ? proWaterColor : normalWaterColor;

        // Raising fades the highlight and extrude colours in from alpha 0 and the default colour
        // toward alpha 1. Lowering fades the default colour to alpha 0, brings the highlight back
        // from alpha 0, and brings the extrude colour from alpha 1 to its current value.
        if (amount > 0)
        {
            defaultTargetColor.a = 1;
            highlightStartColor.a = 0;
            extrudeStartColor.a = 0;
        }
        else
        {
            defaultTargetColor.a = 0;
            highlightStartColor.a = 0;
            extrudeStartColor.a = 1f;
        }

        highlightCountriesMaterial.color = highlightStartColor;
        extrudeMaterial.color = extrudeStartColor;

        //wait
        if (amount > 0 && animate && delay) yield return new WaitForSeconds(0.35f);

        waterParticleSystem.Clear();

        // loop
        float t = 0f;
        while (t <= 1f)
        {
            // t advances before use, so the last pass runs with t just over 1 and every clamped
            // curve time at 1. Without animation, t jumps to 2 for a single pass at the end state.
            t += Time.deltaTime / duration;
            if (!animate) t = 2f;
            for (int i = 0; i < zoneCountries.Length; i++)
            {
                float curveTime = Mathf.Clamp01(t * lerpSpeed[i]);
                zoneCountries[i].transform.localPosition = Vector3.Lerp(startPos[i],
                 new Vector3(zoneCountries[i].transform.localPosition.x, amount, zoneCountries[i].transform.localPosition.z),
                 extrudeCurve.Evaluate(curveTime));

                Transform extrudeChild = GetExtrudeChild(zoneCountries[i].transform);
                if (extrudeChild != null)
                {
                    // The extrude child's y scale grows with the same curve value, from 0 to
                    // amount, matching the country's height.
                    extrudeChild.localScale = Vector3.Lerp(new Vector3(1f, 0f, 1f),
                 new Vector3(1f, amount, 1f),
                 extrudeCurve.Evaluate(curveTime));
                }
            }

            // The colours finish at t = 1/8, for example a quarter second into a 2 s raise, well
            // before the motion ends.
            defaultCountriesMaterial.color = Color.Lerp(defaultStartColor, defaultTargetColor, Mathf.Clamp01(t * 8f));
            highlightCountriesMaterial.color = Color.Lerp(highlightStartColor, highlightTargetColor, Mathf.Clamp01(t * 8f));
            extrudeMaterial.color = Color.Lerp(extrudeStartColor, extrudeTargetColor, Mathf.Clamp01(t * 8f));
            waterRenderer.material.color = Color.Lerp(waterStartColor, waterTargetColor, t * 8f);
            yield return null;
        }
    }

    public void RemoveHighlight(Renderer[] zoneCountries, Transform championshipHolder)
    {
        if (!setupDone) Setup();

        for (int i = 0; i < zoneCountries.Length; i++)
        {
            zoneCountries[i].sharedMaterial = defaultCountriesMaterial;
            ShowHideExtrudeObject(zoneCountries[i].transform, false);
        }
        StopAllCoroutines();
        // Remembered so the next HighlightCountries call can snap this zone down after stopping
        // this routine.
        loweringCountries = zoneCountries;
        loweringChampionshipHolder = championshipHolder;
        StartCoroutine(ExtrudeRoutine(zoneCountries, championshipHolder, 0f, 1f));
    }

    void ShowHideExtrudeObject(Transform countryTransform, bool doShow)
    {
        if (countryTransform.childCount > 0)
        {
            countryTransform.GetChild(0).gameObject.SetActive(doShow);
        }
    }

    Transform GetExtrudeChild(Transform countryTransform)
    {
        if (countryTransform.childCount > 0)
        {
            return countryTransform.GetChild(0).transform;
        }
        else return null;
    }

    private void OnDisable()
    {
        //Reset material values
        extrudeMaterial.color = Color.black;
        // Colour changes on these material references outlast this component, so they are reset
        // here: the default country colour with alpha 0, and the highlight back to its setup
        // colour.
        Color highlightNoAlpha = countriesDefaultColor;
        highlightNoAlpha.a = 0f;
        defaultCountriesMaterial.color = highlightNoAlpha;
        highlightCountriesMaterial.color = highlightEditorColor;
    }
}
