/*
 * Replays an explosion sized by a scale factor. The object is turned off, the smoke, spark, shadow
 * and trail settings are recomputed, and turning it back on restarts whatever starts on enable
 * beneath it. Smoke, spark and shadow values come from base values captured on the first call, so
 * repeated calls do not compound.
 */
using UnityEngine;

public class ExplotionFX : MonoBehaviour {
    public ParticleSystem bigSmokeFX;
    public ParticleSystem sparksFX;
    public EffectShadow effectShadowScript;
    public ExplotionTrails explotionTrailsScript;

    private bool intitDataStored;
    private ParticleSystem.MinMaxCurve smokeStartSizeMinMaxCurve;
    private ParticleSystem.MinMaxCurve smokeStartSpeedMinMaxCurve;
    private float startSpaksShapeRadius;
    private float initEffectShadowScale;

    public void Explode(float scale = 1.0f) {
        //Disable to ensure looping particle system will not persiste during reset
        gameObject.SetActive(false);

        // The base values are captured only once, so later calls always scale from the prefab's
        // original smoke, spark and shadow settings.
        if(intitDataStored == false) {
            StoreExData();
        }
        
        ParticleSystem.MainModule main = bigSmokeFX.main;
        //Smoke size is scaled
        main.startSize = new ParticleSystem.MinMaxCurve(smokeStartSizeMinMaxCurve.constantMin * scale, smokeStartSizeMinMaxCurve.constantMax * scale);
        //Smoke start speed is scaled
        main.startSpeed = new ParticleSystem.MinMaxCurve(smokeStartSpeedMinMaxCurve.constantMin * scale, smokeStartSpeedMinMaxCurve.constantMax * scale);
        //Smoke dampening is scaled
        ParticleSystem.LimitVelocityOverLifetimeModule limitVelocityOverLifetimeModule = bigSmokeFX.limitVelocityOverLifetime;
        // Dampening grows slightly with scale, for example 0.07 at scale 1 and 0.09 at scale 3.
        limitVelocityOverLifetimeModule.dampen = 0.06f + scale / 100.0f;
        //Scale the sparks
        ParticleSystem.ShapeModule sparksShape = sparksFX.shape;
        // Only the part of scale above 1 widens the sparks and the shadow. At scale 3 the radius
        // gains 0.4 and the shadow gains 1.0; at scale 0.5 neither changes.
        sparksShape.radius = startSpaksShapeRadius + Mathf.Clamp(scale - 1.0f, 0.0f, Mathf.Infinity) / 5.0f; ;
        //Shadow scale
        effectShadowScript.shadowScale = initEffectShadowScale + Mathf.Clamp(scale - 1.0f, 0.0f, Mathf.Infinity) / 2.0f;

        //The explotion trails are scaled
        explotionTrailsScript.ScaleEffect(scale);

        //Re-enable
        gameObject.SetActive(true);
    }

    void StoreExData() {
        intitDataStored = true;
        ParticleSystem.MainModule main = bigSmokeFX.main;
        smokeStartSizeMinMaxCurve = new ParticleSystem.MinMaxCurve(main.startSize.constantMin, main.startSize.constantMax);
        smokeStartSpeedMinMaxCurve = new ParticleSystem.MinMaxCurve(main.startSpeed.constantMin, main.startSpeed.constantMax);
        initEffectShadowScale = effectShadowScript.shadowScale;

        startSpaksShapeRadius = sparksFX.shape.radius;
    }
}
