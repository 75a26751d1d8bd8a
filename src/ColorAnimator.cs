using UnityEngine;

/// <summary>
/// Cycles a renderer's shader colour through the gradient while enabled; SetColor sets it directly.
/// </summary>
public class ColorAnimator : MonoBehaviour
{
    public Gradient colors;
    public float speed = 1f;
    public string colorVarName = "_Color";
    Renderer ren;
    float timer;

    void Awake()
    {
        ren = GetComponent<Renderer>();
    }

    public void SetColor(Color color)
    {
        ren.material.SetColor(colorVarName, color);
    }

    void Update()
    {
        timer += Time.deltaTime * speed;
        SetColor(colors.Evaluate(timer % 1f));
    }
}
