/*
 * Counts Update calls and, once per real-time second, writes the count to the sibling Text and
 * resets it, which gives frames per second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    private int fps;
    private float seconds;
    private Text txtFps;

    void Start()
    {
        txtFps = GetComponent<Text>();
        StartCoroutine(fpsTest());
    }

    IEnumerator fpsTest()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(1);

            txtFps.text = fps+"";
            fps = 0;
        }
    }

    void Update()
    {
        fps = fps + 1;
    }
}
