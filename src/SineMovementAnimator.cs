/*
 * Animates local rotation, position and scale with independent per-axis sine waves that share one
 * clock. A channel is driven only when its speed vector is nonzero, and a driven channel replaces
 * the transform value outright rather than adding to its start value.
 */
using UnityEngine;

public class SineMovementAnimator : MonoBehaviour
{
    [System.Serializable]
    public class MovementInfo
    {
        public Vector3 speed;
        public Vector3 amount;
        public Vector3 timeOffset;
    }
    public MovementInfo sineRotation;
    public MovementInfo sinePosition;
    public MovementInfo sineScale;
    public bool randomStartTime;
    float t;

    void Start()
    {
        // A random start phase keeps copies of the same object from moving in step.
        if (randomStartTime)
            t = Random.Range(0f, 10f);
    }

    void Update()
    {
        t += Time.deltaTime;
        // A driven channel still evaluates all three axes, and an axis with zero speed holds at
        // amount times sin(timeOffset).
        if (sineRotation.speed != Vector3.zero)
            transform.localRotation = GetRotationInAxis(sineRotation);
        if (sinePosition.speed != Vector3.zero)
            transform.localPosition = GetVector3(sinePosition);
        // Scale oscillates around one, so an amount of 0.2 gives a range from 0.8 to 1.2.
        if (sineScale.speed != Vector3.zero)
            transform.localScale = Vector3.one + GetVector3(sineScale);
    }

    /// <summary>
    /// One rotation is built per axis and they are combined as x * y * z. An amount.y of 30 swings
    /// yaw between -30 and 30 degrees.
    /// </summary>
    Quaternion GetRotationInAxis(MovementInfo movementInfo)
    {
        Quaternion x = Quaternion.Euler(new Vector3(movementInfo.amount.x * Mathf.Sin(t * movementInfo.speed.x + movementInfo.timeOffset.x), 0, 0));
        Quaternion y = Quaternion.Euler(new Vector3(0, movementInfo.amount.y * Mathf.Sin(t * movementInfo.speed.y + movementInfo.timeOffset.y), 0));
        Quaternion z = Quaternion.Euler(new Vector3(0, 0, movementInfo.amount.z * Mathf.Sin(t * movementInfo.speed.z + movementInfo.timeOffset.z)));

        return x * y * z;
    }

    Vector3 GetVector3(MovementInfo movementInfo)
    {
        return new Vector3(movementInfo.amount.x * Mathf.Sin(t * movementInfo.speed.x + movementInfo.timeOffset.x),
                            movementInfo.amount.y * Mathf.Sin(t * movementInfo.speed.y + movementInfo.timeOffset.y),
                            movementInfo.amount.z * Mathf.Sin(t * movementInfo.speed.z + movementInfo.timeOffset.z));
    }
}
