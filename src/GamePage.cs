/*
 * Menu card for one minigame. fakeStart fills the card's first two Text children with the game
 * info, or with gameName and an empty description, and tints the circle and particles. StartGame
 * hands tagGame to the scene's GameControl. GameControl later calls EndGame, which shows a win or
 * loss message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePage : MonoBehaviour
{
    private Animator thisAnime;

    private MenuController.ColorGroup groupthis;
    public Image circle;
    public ParticleSystem particles;

    public string tagGame;
    public string gameName;
    private GameInfo loadedGameInfo;

    // Start is called before the first frame update
    void Start()
    {
        thisAnime = GetComponent<Animator>();
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so SortNbr is between 0 and 9.
    /// </summary>
    public void generateRandomNumber()
    {
        int sorteio = Random.Range(0, 10);

        thisAnime.SetInteger("SortNbr", sorteio);
    }

    public void especialAnime()
    {
        thisAnime.SetBool("DoneEspecial", true);
    }

    public void SetGameInfo(GameInfo gameInfo)
    {
        loadedGameInfo = gameInfo;
    }

    /// <summary>
    /// ts[0] and ts[1] rely on the title and description being the first two Text components in
    /// hierarchy order.
    /// </summary>
    public void fakeStart(MenuController.ColorGroup colors)
    {
        Text[] ts = GetComponentsInChildren<Text>();
        Debug.Log(tagGame);

        if (loadedGameInfo != null)
        {
            ts[0].text = loadedGameInfo.gameName;
            ts[1].text = loadedGameInfo.gameDesc;
        }
        else
        {
            ts[0].text = gameName;
            ts[1].text = "";
        }
        circle.color = colors.clara;
        var main = particles.main;
        // Keeps the light tint's RGB but fixes alpha at 0.15 so the particles stay faint.
        main.startColor = new Color(colors.clara.r, colors.clara.g, colors.clara.b, 0.15f);
        groupthis = colors;
    }

    public void StartGame()
    {
        GameObject.Find("GameControl").GetComponent<GameControl>().StartGame(tagGame);
    }

    /// <summary>
    /// Only the win branch changes colors, scale and particles. A loss just changes the two texts.
    /// </summary>
    public void EndGame(bool won)
    {
        Text[] ts = GetComponentsInChildren<Text>();

        if (won)
        {
            // Cuts out the first "<<...>>" span. For "Quiz <<x>>", i is 5 and ">>" is at 8, so
            // 8+2-5 = 5 characters are removed, leaving "Quiz ". This also changes gameName for
            // any later use.
            int i = gameName.IndexOf("<<");
            if (i >= 0) { gameName = gameName.Remove(i, gameName.IndexOf(">>") + 2 - i); }

            ts[0].text = "Congratulations!";
            ts[1].text = "You completed the game " + gameName;

            ParticleSystem winParticles1 = transform.Find("WinParticles").GetComponent<ParticleSystem>();
            ParticleSystem winParticles2 = transform.Find("WinParticlesLoop").GetComponent<ParticleSystem>();

            winParticles1.Play();
            winParticles2.Play();

            //liga o resto
            Text nom = transform.Find("Nome").GetComponent<Text>();
            Text des = transform.Find("Desc").GetComponent<Text>();
            Image sta = transform.Find("StartGame").GetComponent<Image>();

            nom.color = Color.white;
            des.color = new Color(0.87f, 0.87f, 0.87f, 1);
            sta.color = Color.white;
            sta.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            // Only the background's alpha becomes 1; its color channels are kept.
            Image fund = transform.Find("Fundo").GetComponent<Image>();
            Color newColor = fund.color;
            newColor.a = 1;
            fund.color = newColor;
        }
        else
        {
            ts[0].text = "Too bad";
            ts[1].text = "Better luck next time";
        }


    }
}
