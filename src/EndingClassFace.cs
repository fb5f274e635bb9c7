/*
 * Skins the ending face with the downloaded face sprites. On Start, a coroutine polls
 * GeneralScript every frame until its download flag is set. It then copies the shared eye sprite
 * to both eyes and the cheek sprite to both cheeks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndingClassFace : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(CorWaitForItens());
    }

    IEnumerator CorWaitForItens()
    {
        WaitForEndOfFrame waiframe = new WaitForEndOfFrame();

        // Reading faceObjects before this flag is set could assign sprites that have not arrived
        // yet.
        while (!GeneralScript.instance.hasdownloadedIitens)
        {
            yield return waiframe;
        }

        GeneralScript.FaceObjects faceObjects = GeneralScript.instance.faceObjects;

        Image leftie = transform.Find("Rosto").Find("Left_Eye").GetComponent<Image>();
        leftie.sprite = faceObjects.eyes;

        // The hierarchy nests the right eye under Left_Eye, and the right cheek under Right_Eye,
        // so each path walks through those parents.
        Image eyeright = transform.Find("Rosto").Find("Left_Eye").Find("Right_Eye").GetComponent<Image>();
        eyeright.sprite = faceObjects.eyes;

        Image bochecharight = transform.Find("Rosto").Find("Left_Eye").Find("Right_Eye").Find("Bochecha_Right").GetComponent<Image>();
        bochecharight.sprite = faceObjects.cheek;

        Image bochechaleft = transform.Find("Rosto").Find("Left_Eye").Find("Bochecha").GetComponent<Image>();
        bochechaleft.sprite = faceObjects.cheek;
    }
}
