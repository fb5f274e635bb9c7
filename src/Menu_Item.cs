/*
 * Moves the item up 0.25 units each physics step and wraps it from y 225 back to -225, so it loops
 * forever.
 */
using UnityEngine;

public class Menu_Item : MonoBehaviour
{
    public RectTransform rect;

    private void FixedUpdate()
    {
        transform.Translate(Vector2.up * .25f);
    }

    private void Update()
    {
        if (rect.anchoredPosition.y >= 225)
        {
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -225);
        }
    }
}
