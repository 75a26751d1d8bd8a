/*
 * Cycles the sprite's color through the gradient, with speed giving full cycles per second of
 * scaled time.
 */
using UnityEngine;

public class SpriteColorAnimator : MonoBehaviour
{
    public Gradient colors;
    public float speed;
    SpriteRenderer ren;
    float timer;

    void Start()
    {
        ren = GetComponent<Renderer>() as SpriteRenderer;
    }

    void Update()
    {
        timer += Time.deltaTime * speed;
        ren.color = colors.Evaluate(timer % 1f);
    }
}
