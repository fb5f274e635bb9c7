using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays narrated steps, showing each clip's text and sprite while it plays.
/// </summary>
public class AudioPlay : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[]audioClips;
    public Text text;
    public string[] texts;
    public Image slotimagem;
    public Sprite[] images;
    Coroutine sequence;
    void Start()
    {
        sequence = StartCoroutine(playAudioSequentially());

    }
    /// <summary>
    /// Plays each clip in order, showing the text and sprite at the same index; texts and images
    /// need at least as many entries as audioClips.
    /// </summary>
    IEnumerator playAudioSequentially()
    {
        yield return null;
        for (int i = 0; i < audioClips.Length; i++)
        {
            // Define o próximo áudio a ser tocado
            audioSource.clip = audioClips[i];
            text.text = texts[i];
            slotimagem.sprite = images[i];
        
            // Toca o áudio atual
            audioSource.Play();
        
            // Aguarda o término do áudio atual antes de continuar para o próximo
            while (audioSource.isPlaying)
            {
                yield return null;
            }
        }
    }
    public void ButtonAction()
    {
        StopCoroutine(sequence);
        sequence = StartCoroutine(playAudioSequentially());

    }
}
