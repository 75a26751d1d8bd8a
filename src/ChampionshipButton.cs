/*
 * Map button for one championship. Init subscribes to the button's OnButton event and loads the
 * flag texture; after that, SetLockStatus drives the lock badge, medal badge, collider and lock
 * materials from isUnlocked and the stored medal values. A release on an unlocked button is
 * forwarded to MapController. Each frame the camera-scale group is rescaled with the main camera's
 * orthographic size so its on-screen size stays fixed as the map zooms. Appear and Disappear scale
 * the whole button in and out with tweens.
 */
using NorreTo;
using UnityEngine;

public class ChampionshipButton : MonoBehaviour
{
    public NorreTo.Button button;
    [HideInInspector]
    public Championship championship;
    public Animation flagAnimation;
    public string championshipId;
    public Transform cameraScaleGroup;
    public ButtonNotification lockNotification;
    public MedalNotification medalNotification;
    public Renderer medalRenderer;
    MeshFilter medalMeshFilter;
    public Mesh goldMesh;
    public Mesh silverMesh;
    public Mesh bronzeMesh;
    public Color goldColor;
    public Color silverColor;
    public Color bronzeColor;
    public bool isUnlocked { get; set;}
    public Material lockMaterial;
    public Renderer[] lockRenderers;
    Material[] initLockMaterials;
    public Renderer selectionCircleRenderer;
    public Material selectFlagMaterial;
    public Material closedPathMaterial;
    ChampionshipPath championshipPath;
    Camera mainCamera;
    public Renderer flagRenderer;

    /// <summary>
    /// The championship field must already be assigned, because championshipId and the flag texture
    /// are taken from it.
    /// </summary>
    public void Init()
    {
        button.OnButton += HandleButtonDelegate;
        championshipId = championship.id;
        flagRenderer.material.mainTexture = FlagManager.GetFlagTexture(championship.flag);
    }

	void OnEnable()
	{
        flagAnimation.Play("Wave");
        // Each button starts the wave at a random point of the clip, so neighbouring flags are out
        // of step.
        flagAnimation["Wave"].normalizedTime = UnityEngine.Random.Range(0f, 1f);
	}

    void Start()
    {
        // Cached here for LateUpdate, which uses it every frame.
        mainCamera = Camera.main;
    }

    void LateUpdate()
    {
        // For example, an orthographic size of 5 gives a scale of 0.4 × 5 = 2.
        cameraScaleGroup.localScale = Vector3.one * 0.4f * mainCamera.orthographicSize;
    }

    public void SetChampionshipPath(ChampionshipPath currentChampionshipPath)
    {
        championshipPath = currentChampionshipPath;
    }

    public void UnlockButtonPath()
    {
        championshipPath.SetPathState(true);
    }

    /// <summary>
    /// isUnlocked must be set before calling. The reverse argument selects the pro medal value
    /// instead of the normal one. Locked buttons never show a medal.
    /// </summary>
    public void SetLockStatus(bool animate = false, bool reverse = false)
    {       
        if(isUnlocked)
        {
            isUnlocked = true;
            lockNotification.SetState(false, animate);
            medalNotification.SetState(false, false);

            if(animate)
            {
                // Any running flag tween is cancelled, then the flag pops from half size to full
                // with an elastic overshoot.
                LeanTween.cancel(flagAnimation.gameObject);
                flagAnimation.transform.localScale = Vector3.one * 0.5f;
                LeanTween.scale(flagAnimation.gameObject, Vector3.one, 1f).setEaseOutElastic().setOvershoot(2f);
            }

            int medalValue = reverse ? championship.medalValuePro : championship.medalValue;

            if(medalValue > 0)
            {
                medalNotification.SetState(true, false);
                medalNotification.SetMedal(medalValue);
            }
            else
            {
                medalNotification.SetState(false, false);
            }
        }
        else
        {
            medalNotification.SetState(false, false);
        }

        // Locked buttons lose their collider, so they receive no presses.
        button.GetComponent<Collider>().enabled = isUnlocked;
        SetFlagState(!isUnlocked);
    }

    void HandleButtonDelegate(bool down, NorreTo.Button sender)
    {
        // The button acts only on release (down is false).
        if(!down)
        {
            if(isUnlocked)
            {
                SingletonMonoBehaviour<MapController>.instance.ClickedChampionship(this);
            }
        }
    }

    void SetFlagState(bool isLocked)
    {
        // On the first call, each lock renderer's current material is stored so that a later
        // unlock can restore it. This relies on lockRenderers keeping the same length afterwards.
        if(initLockMaterials == null || initLockMaterials.Length == 0)
        {
            initLockMaterials = new Material[lockRenderers.Length];
            for(int i = 0; i < lockRenderers.Length; i++)
            {
                initLockMaterials[i] = lockRenderers[i].material;
            }
        }

        var disabledColor = new Color(1, 1, 1, 0f);    

        if(isLocked)
        {
            //setup was locked
            disabledColor = lockMaterial.color;

            for(int i = 0; i < lockRenderers.Length; i++)
            {
                lockRenderers[i].material = lockMaterial;
            }
        }
        else
        {
            // Unlocking restores each renderer's material from the cache, index for index.
            for(int i = 0; i < lockRenderers.Length; i++)
            {
                lockRenderers[i].material = initLockMaterials[i];
            }
        }        
    }

    public void SetSelectionState(bool isSelected)
    {
        if(isSelected)
        {
            selectionCircleRenderer.material = selectFlagMaterial;
        }
        else
        {
            selectionCircleRenderer.material = closedPathMaterial;
        }
    }

    public void Appear()
    {
        transform.localScale = Vector3.zero;
        LeanTween.cancel(gameObject);
        // Each button waits a random 0.2–0.5 s, so the buttons pop in staggered. Each axis gets
        // its own tween so X and Y can use different easing; Z uses the default ease.
        var delay = 0.2f + UnityEngine.Random.Range(0f, 0.3f);
        LeanTween.scaleX(gameObject, 1f, 0.5f).setDelay(delay).setEaseInOutQuad();
        LeanTween.scaleY(gameObject, 1f, 0.5f).setDelay(delay).setEaseOutBack();
        LeanTween.scaleZ(gameObject, 1f, 0.5f).setDelay(delay);
    }

    /// <summary>
    /// Only X and Y are tweened to zero; Z keeps its current scale.
    /// </summary>
    public void Disappear(float duration)
    {
        LeanTween.cancel(gameObject);
        LeanTween.scaleX(gameObject, 0f, duration).setEaseOutQuad();
        LeanTween.scaleY(gameObject, 0f, duration).setEaseOutQuad();
    }
}
