using UnityEngine;

/// <summary>
/// Line of smoke behind a muzzle: the head stays at this object, older points are left behind and drift up.
/// </summary>
public class SmokeTrail : MonoBehaviour
{
    public float pointInterval = 0.03f;
    public float riseSpeed = 0.6f;
    LineRenderer line;
    float timer;

    LineRenderer GetLine()
    {
        if (line == null)
        {
            line = GetComponent<LineRenderer>();
        }
        return line;
    }

    public void ResetSmokeTrail()
    {
        for (int i = 0; i < GetLine().positionCount; i++)
        {
            line.SetPosition(i, transform.position);
        }
        timer = 0;
    }

    void LateUpdate()
    {
        LineRenderer l = GetLine();
        timer += Time.deltaTime;
        bool shift = timer >= pointInterval;
        if (shift) timer = 0;
        for (int i = l.positionCount - 1; i > 0; i--)
        {
            Vector3 p = shift ? l.GetPosition(i - 1) : l.GetPosition(i);
            l.SetPosition(i, p + Vector3.up * riseSpeed * Time.deltaTime);
        }
        l.SetPosition(0, transform.position);
    }
}
