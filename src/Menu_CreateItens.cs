/*
 * Scatters decorative items over its own transform. After 0.75 s it places copies of objModel on a
 * 6 by 6 grid, giving each a random offset, sprite and rotation and growing each from zero scale.
 * Update hides the whole group through its CanvasGroup while the transform is outside the
 * horizontal view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu_CreateItens : MonoBehaviour
{
    public GameObject objModel;
    public List<Sprite> sprites;
    public CanvasGroup thisCG;

    void Start()
    {
        StartCoroutine(CreateItens());
    }

    public IEnumerator CreateItens()
    {
        // Grid positions run from -200 to 200 in steps of 80, which is six per axis and 36 items,
        // with one spawned every 0.025 s.
        yield return new WaitForSeconds(.75f);
        float horizontal = -200;
        while (horizontal <= 200)
        {
            float vertical = -200;
            while (vertical <= 200)
            {
                GameObject obj = Instantiate(objModel, transform);
                float thishorizontal = horizontal;
                // The float overload of Random.Range includes both ends, so the offset falls in
                // [-16, 16.1].
                thishorizontal += Random.Range(-16, 16.1f);
                float thisvertical = vertical;
                thisvertical += Random.Range(-16, 16.1f);
                RectTransform rectObj = obj.GetComponent<RectTransform>();
                rectObj.anchoredPosition = new Vector2 (thishorizontal, thisvertical);
                Image img = obj.GetComponent<Image>();
                // The int overload excludes the upper bound, so every index is a valid sprite.
                img.sprite = sprites[Random.Range(0, sprites.Count)];
                // Gives Menu_Item the RectTransform it uses to wrap its position.
                obj.GetComponent<Menu_Item>().rect = rectObj;
                obj.transform.Rotate(new Vector3(0, 0, Random.Range(0, 360)));
                vertical += 80;
                StartCoroutine(ItemSpawnAnime(obj.transform));
                yield return new WaitForSeconds(.025f);
            }
            horizontal += 80;
        }
    }

    /// <summary>
    /// Scale grows by 2 per second and reaches 1 after about 0.5 s. The final assignment snaps away
    /// the overshoot of the last step.
    /// </summary>
    IEnumerator ItemSpawnAnime(Transform item)
    {
        float value = 0;
        item.localScale = new Vector3(0, 0, 0);
        while (item.localScale.x < 1)
        {
            value += Time.deltaTime * 2;
            item.localScale = new Vector3(value, value, 1);
            yield return new WaitForEndOfFrame();
        }
        item.localScale = new Vector3(1, 1, 1);
    }

    bool IsVisible()
    {
        // Visible while the viewport x lies between -0.1 and 1.1, a 10% margin on each side; y is
        // ignored.
        if(Camera.main.ScreenToViewportPoint(transform.position).x < -.1f || Camera.main.ScreenToViewportPoint(transform.position).x > 1.1f)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private void Update()
    {
        // Falls back to the component on this object when no CanvasGroup was assigned; alpha is
        // written only when it changes.
        if (!thisCG)
        {
            thisCG = GetComponent<CanvasGroup>();
        }
        if (IsVisible())
        {
            if(thisCG.alpha != 1)
            {
                thisCG.alpha = 1;
            }
        }
        else
        {
            if (thisCG.alpha != 0)
            {
                thisCG.alpha = 0;
            }
        }
    }
}
