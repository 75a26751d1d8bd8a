using UnityEngine;

public class ProModeFilter : MonoBehaviour, ICourseObjectComponent{
	protected bool destroyIfPro; //a filter for destroying objects if pro is active or not

    protected virtual void Awake()
    {
        // Pro counts only when a GameController exists, pro mode is on, and this is not a daily
        // challenge.
        bool proMode = true;
        if (SingletonOverScenes<GameController>.instance == null || !SingletonOverScenes<GameController>.instance.proMode || SingletonOverScenes<GameController>.instance.championship.isDailyChallenge)
        {
            proMode = false;
        }

        // With destroyIfPro false, the object is removed outside pro mode; the StandardModeFilter
        // subclass flips this.
        if (proMode == destroyIfPro)
        {
            // The immediate destroy makes sure the object is gone before other setup can pick it
            // up.
            DestroyImmediate(gameObject); //the immediate so the component removes faster so it doesn't get set bu the biome toolkit
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor();
        Vector3 pos = transform.position + new Vector3(.5f,.5f,0f);
        Gizmos.DrawLine(pos, pos + Vector3.up * .5f);
        Gizmos.DrawLine(pos + Vector3.up * .5f, pos + Vector3.up * .5f + Vector3.right * .25f);
        Gizmos.DrawLine(pos + Vector3.up * .5f + Vector3.right * .25f, pos + Vector3.up * .25f + Vector3.right * .25f);
        Gizmos.DrawLine(pos + Vector3.up * .25f + Vector3.right * .25f, pos + Vector3.up * .25f);
    }

    protected virtual Color GizmoColor()
    {
        return Color.cyan;
    }
}
