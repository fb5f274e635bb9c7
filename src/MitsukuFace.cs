/*
 * Plays frame-by-frame animations on img by loading numbered sprites from a Resources subfolder
 * named by pasteName, one frame every 0.04 s of real time (25 frames per second). Frames run from
 * startframe through nbrframes inclusive. runAnimeGlass also starts the audio and pads numbers to
 * three digits: for base "f", frame 7 gives "f007", 42 gives "f042" and 123 gives "f123".
 * runAnimeGlassLess0 pads to two digits, so 7 gives "f07".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MitsukuFace : MonoBehaviour
{
    public Image img;
    public AudioSource audio;

    private void Start()
    {
    }

    IEnumerator chooseAnime()
    {
        yield break;
    }

    public IEnumerator runAnimeGlass(string nameBase, string pasteName, int nbrframes, int startframe)
    {
        int index = startframe;
        audio.Play();
        while (index <= nbrframes)
        {
            string url;
            if (index < 10)
            {
                url = (nameBase + "00" + index.ToString());
            }
            else if (index < 100)
            {
                url = nameBase + "0" + index.ToString();
            }
            else
            {
                url = nameBase + index.ToString();
            }
            img.sprite = Resources.Load<Sprite>("Mitsuku/" + pasteName + "/" + url);
            index += 1;
            yield return new WaitForSecondsRealtime(.04f);
        }
    }

    private IEnumerator runAnimeGlassLess0(string nameBase, string pasteName, int nbrframes, int startframe)
    {
        int index = startframe;
        while (index <= nbrframes)
        {
            string url;
            if (index < 10)
            {
                url = nameBase + "0" + index.ToString();
            }
            else
            {
                url = nameBase + index.ToString();
            }
            img.sprite = Resources.Load<Sprite>("Mitsuku/" + pasteName + "/" + url);
            index += 1;
            yield return new WaitForSecondsRealtime(.04f);
        }
    }
}
