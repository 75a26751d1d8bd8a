/*
 * Handles objects entering a pool volume. An athlete is handed the water settings, and when
 * EntersWater returns false a big splash effect and sound play at the water level;
 * OnAthleteEntersPool listeners are then notified. Any other object with a Floating component gets
 * a small splash only while that component is still disabled. It is then switched on with the same
 * water settings.
 */
using UnityEngine;

public class Pool : MonoBehaviour {

    public Floating.Settings waterSettings;
    public System.Action OnAthleteEntersPool;
    public ParticleSystem poolEdgePS;
    float effectWaterLevel = -0.47f;

    private void Start()
    {
        var shape = poolEdgePS.shape;
        // The edge particle emitter spans the pool's width, with a fixed height of 4.5.
        shape.scale = new Vector3(transform.localScale.x, 4.5f, 0);
    }

    void OnTriggerEnter(Collider other)
    {
        Athlete athlete = other.GetComponent<Athlete>();
        if (athlete != null)
        {
            bool dived = athlete.EntersWater(waterSettings);
            if (!dived)
            {
                WaterSplashFX waterFx = ObjectCacher.instance.GetObject<WaterSplashFX>("WaterSplashFX");
                waterFx.transform.position = new Vector3(athlete.centerJoint.position.x, effectWaterLevel, 0f);
                waterFx.PlayBig();
                AudioHub.instance.Play("waterSplashBig");
            }

            if (OnAthleteEntersPool != null)
                OnAthleteEntersPool();
        }
        else
        {
            Floating floater = other.GetComponent<Floating>();
            if (floater)
            {
                // This is checked before enabling, so a floater that is already active makes no
                // splash on re-entry.
                if (!floater.enabled)
                {
                    WaterSplashFX waterSplashFx = ObjectCacher.instance.GetObject<WaterSplashFX>("WaterSplashFX");
                    waterSplashFx.transform.position = new Vector3(floater.transform.position.x, effectWaterLevel, 0f);
                    waterSplashFx.PlaySmall();
                    AudioHub.instance.Play("waterSplashSmall");
                }
                
                floater.enabled = true;
                floater.waterSettings = waterSettings;
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 1f, 0.5f);
        Gizmos.DrawWireCube(transform.position, transform.localScale);
    }
}
