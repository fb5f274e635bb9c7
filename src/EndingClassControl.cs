/*
 * Plays the end-of-class sequence. End sets the Animator's "end" flag, plays the child Image's
 * audio a quarter second later, then waits ten more seconds before telling GeneralScript to end
 * the class. SetParticles spawns three particle prefabs from Resources.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndingClassControl : MonoBehaviour
{
    private MitsukuFace mitsuku;
    private void Awake()
    {
        mitsuku = GetComponent<MitsukuFace>();
    }


    public void End()
    {
        StartCoroutine(waitToEnd());
    }

    IEnumerator waitToEnd()
    {

        Animator anime = GetComponent<Animator>();
        anime.SetBool("end", true);

        // Real-time waits keep running when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.25f);

        transform.Find("Image").GetComponent<AudioSource>().Play();

        yield return new WaitForSecondsRealtime(10f);

        GeneralScript.instance.EndClass();
    }

    public void SetParticles()
    {
        Instantiate(Resources.Load<GameObject>("Ending/ParticleWin"));
        Instantiate(Resources.Load<GameObject>("Ending/ParticleWin 2"));
        Instantiate(Resources.Load<GameObject>("Ending/ParticelStars"));
    }
}
