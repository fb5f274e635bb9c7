using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_EnterClass : MonoBehaviour
{
    public static Menu_EnterClass instance;

    private void Awake()
    {
        instance = this;
    }

    public IEnumerator IncreaseLocalScale()
    {
        yield break;
    }

    /// <summary>
    /// Adds a new CanvasGroup to every direct child on each call. It then fades them from alpha 1
    /// to 0 at 8 per second, about 0.125 s. The list index matches the child index because groups
    /// are added in order.
    /// </summary>
    public IEnumerator AnimeEnterClass(Transform trAnime, Color color)
    {
        // Criação da lista de CanvasGroups
        List<CanvasGroup> canvasGroups = new List<CanvasGroup>();

        // Preenchendo a lista de CanvasGroups
        for (int i = 0; i < trAnime.childCount; i++)
        {
            canvasGroups.Add(trAnime.GetChild(i).gameObject.AddComponent<CanvasGroup>());
            canvasGroups[i].alpha = 1;
        }

        // Aguarda o final do frame antes de iniciar a animação
        yield return new WaitForEndOfFrame();

        float value = 1;

        // Animação de fade-out (diminuindo a opacidade)
        while (value > 0)
        {
            value -= Time.deltaTime * 8;

            // Atualiza o valor de alpha de cada CanvasGroup
            foreach (CanvasGroup canvasGroup in canvasGroups)
            {
                canvasGroup.alpha = value;
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
