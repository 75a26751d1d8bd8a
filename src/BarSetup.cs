/*
 * Builds a bar whose height follows its world y. In the editor every frame, and once at play
 * start, the root joint drops to ground level, and the top joints, middle joints, string holder
 * and string anchors are placed from that height. At play start each anchor becomes a ground
 * holder joined to the bar by a line-renderer string, and the skinned mesh bounds are stretched to
 * the bar height. BreakeBar tweens the middle joints, launches the two rigidbody halves upward and
 * hides them two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class BarSetup : MonoBehaviour
{
    public Color lineColor;

    public GameObject barStringHolderObject, stringGroundHolderObject;

    public Transform[] barTopJoints, barMidJoints;
    public Transform rootJoint;

    public Rigidbody barBart1Group, barBart2Group;

    public SkinnedMeshRenderer barSkinnedMeshRenderer;

    /// <summary>
    /// Vertical distance from the bar top to the root joint; UpdateBarAndStringPos sets it and
    /// Start reads it for the mesh bounds.
    /// </summary>
    float barHeight;

    /// <summary>
    /// Anchor offsets for one side of the bar, relative to the root joint; each entry is used
    /// twice, with x mirrored for the other side.
    /// </summary>
    Vector3[] stringPositions;
    float stringAttachOffset = 2.645f;
    float groundStringOffset = 0.1f;

    float lineWidth = 0.02f;

    private void Start()
    {
        if (Application.isPlaying)
        {
            UpdateBarAndStringPos();

            if (stringPositions.Length > 0)
            {
                // The template is switched on so its clones come out active, and it is switched
                // off again after the loop.
                stringGroundHolderObject.SetActive(true);
                for (int j = 0; j < stringPositions.Length; j++)
                {
                    float side = 1;
                    for (int i = 0; i < 2; i++)
                    {
                        Vector3 stringPos = new Vector3(stringPositions[j].x * side, stringPositions[j].y, stringPositions[j].z);

                        // Every anchor built by UpdateBarAndStringPos has y 0, so this
                        // ground-holder branch is the one taken; the string ends 0.1 above the
                        // holder.
                        if (stringPos.y == 0)
                        {
                            GameObject ph = Instantiate(stringGroundHolderObject, transform);
                            ph.transform.position = rootJoint.position + transform.TransformDirection(stringPos);

                            GenerateString(barStringHolderObject.transform.position + transform.right * (stringAttachOffset * side),
                                ph.transform.position + new Vector3(0f, groundStringOffset, 0f));
                        }
                        else
                        {
                            GenerateString(barStringHolderObject.transform.position + transform.right * (stringAttachOffset * side),
                               (transform.TransformPoint(stringPos)));
                        }
                        side *= -1;
                    }
                }
            }
            stringGroundHolderObject.SetActive(false);

            // The bounds span local y 0 to barHeight. For example, height 4 gives extents.y 2 and
            // center y 2, so the whole bar stays inside the culling box.
            Bounds b = barSkinnedMeshRenderer.localBounds;
            b.extents = new Vector3(b.extents.x, barHeight / 2f, b.extents.z);
            b.center = new Vector3(0f, b.extents.y, 0f);
            barSkinnedMeshRenderer.localBounds = b;
        }
    }

    private void Update()
    {
        if (!Application.isPlaying) UpdateBarAndStringPos();
    }

    void UpdateBarAndStringPos()
    {
        // Setting the root's local y to minus the bar's world y puts the root at world y 0 when it
        // is an unrotated, unscaled child. For example, a bar at y 4 gives barHeight 4, middle
        // joints at y 2 and the string holder at y 1.33.
        rootJoint.localPosition = new Vector3(0f, -transform.position.y, 0f);
        barHeight = Mathf.Abs(transform.position.y - rootJoint.position.y);

        for (int i = 0; i < barMidJoints.Length; i++)
        {
            barMidJoints[i].position = new Vector3(barMidJoints[i]
                .position.x, transform.position.y - barHeight / 2f, barMidJoints[i].position.z);
        }

        for (int i = 0; i < barTopJoints.Length; i++)
        {
            barTopJoints[i].position = new Vector3(barTopJoints[i].position.x, transform.position.y, barTopJoints[i].position.z);
        }

        barStringHolderObject.transform.position = rootJoint.position + new Vector3(0f, barHeight / 3f, 0f);

        // Anchors move out as the bar gets taller. Height 4 gives stringOffset 3.4 and two anchors
        // at x 3.4, z ±0.8. Height 8 gives 3.8 and three anchors: two at x 3.04, z ±1.6, and one
        // at x 3.8, z 0.
        float stringOffset = 3f + barHeight / 10f;
        if (barHeight <= 5f)
        {
            if (stringPositions == null || stringPositions.Length != 2) stringPositions = new Vector3[2];
            stringPositions[0] = new Vector3(stringOffset, 0, -(barHeight / 5f));
            stringPositions[1] = new Vector3(stringOffset, 0, +(barHeight / 5f));

        }
        else if (barHeight > 5f)
        {
            if (stringPositions == null || stringPositions.Length != 3) stringPositions = new Vector3[3];
            stringPositions[0] = new Vector3(stringOffset * 0.8f, 0, -(barHeight / 5f));
            stringPositions[1] = new Vector3(stringOffset * 0.8f, 0, +(barHeight / 5f));
            stringPositions[2] = new Vector3(stringOffset, 0, 0f);
        }
    }

    void GenerateString(Vector3 startPos, Vector3 endPos)
    {
        // Each string is its own child of the string holder, with a two-point LineRenderer between
        // the given world positions, coloured lineColor and using the ground holder template's
        // material.
        GameObject lo = new GameObject("LineObject");

        lo.transform.parent = barStringHolderObject.transform;

        lo.transform.localPosition = Vector3.zero;

        lo.transform.localRotation = Quaternion.identity;

        LineRenderer lr = lo.AddComponent<LineRenderer>();
        lr.positionCount = 2;
        lr.SetPosition(0, startPos);
        lr.SetPosition(1, endPos);
        lr.widthMultiplier = lineWidth;
        lr.material = stringGroundHolderObject.GetComponent<Renderer>().material;
        lr.startColor = lineColor;
        lr.endColor = lineColor;
    }

    public void BreakeBar()
    {
        // Each middle joint tilts to a random angle with an elastic ease; the second one bends the
        // opposite way on z.
        LeanTween.rotateLocal(barMidJoints[0].gameObject, new Vector3(Random.Range(-30, 30), 0, Random.Range(-10, -30)), Random.Range(0.8f, 1.2f)).setEase(LeanTweenType.easeOutElastic);
        LeanTween.rotateLocal(barMidJoints[1].gameObject, new Vector3(Random.Range(-30, 30), 0, Random.Range(10, 30)), Random.Range(0.8f, 1.2f)).setEase(LeanTweenType.easeOutElastic);

        // Both halves stop being kinematic, fly up at 8 units per second and spin in opposite
        // directions around x.
        barBart1Group.isKinematic = false;
        barBart1Group.velocity = Vector3.up * 8f;
        barBart1Group.angularVelocity = new Vector3(Random.Range(-3, -5), 0, Random.Range(-1, 1));

        barBart2Group.isKinematic = false;
        barBart2Group.velocity = Vector3.up * 8f;
        barBart2Group.angularVelocity = new Vector3(Random.Range(3, 5), 0, Random.Range(-1, 1));

        StartCoroutine(HideBarRoutine());
    }

    IEnumerator HideBarRoutine()
    {
        yield return new WaitForSeconds(1.5f);

        LeanTween.scale(barBart1Group.gameObject.gameObject, Vector3.zero, .5f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.scale(barBart2Group.gameObject.gameObject, Vector3.zero, .5f).setEase(LeanTweenType.easeOutExpo);

        yield return new WaitForSeconds(.5f);
        barBart1Group.gameObject.SetActive(false);
        barBart2Group.gameObject.SetActive(false);
    }

    private void OnDrawGizmos()
    {

        // Repeats Start's string loop so the anchors and strings can be checked in the scene view;
        // in edit mode, Update keeps stringPositions current.
        if (stringPositions != null && stringPositions.Length > 0)
        {
            for (int j = 0; j < stringPositions.Length; j++)
            {
                float side = 1;
                for (int i = 0; i < 2; i++)
                {
                    Vector3 stringPos = new Vector3(stringPositions[j].x * side, stringPositions[j].y, stringPositions[j].z);

                    Gizmos.color = Color.black;

                    if (stringPos.y == 0)
                        Gizmos.DrawWireCube(rootJoint.position + transform.TransformDirection(stringPos), new Vector3(0.4f, 0.2f, 0.4f));

                    Gizmos.color = lineColor;

                    Gizmos.DrawLine(rootJoint.position + transform.TransformDirection(stringPos), barStringHolderObject.transform.position + transform.right * (stringAttachOffset * side));
                    side *= -1;
                }
            }
        }

    }
}
