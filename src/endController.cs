/*
 * End-of-exercise screen. Start shows the score from QuestionsController's static counters and
 * enables the buttons after 1.5 real-time seconds. The first avancar press lists each question
 * with its correct option and marks wrong answers. A later press, or any press in pronuncia mode,
 * resets the counters and finishes the exercise through GeneralScript. resetar resets the counters
 * and restarts the exercise when GeneralScript allows retries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class endController : MonoBehaviour
{
    private bool canEnd = false;

    //questões
    bool showRightWrong = false;
    /// <summary>
    /// Cached in Start, so avancar and resetar need Start to have run first.
    /// </summary>
    GeneralScript general;

    public GameObject objQuestion;
    public Sprite wrongOpt;
    public Color colorWrong;

    public bool pronuncia = false;
    void Start()
    {
        general = GeneralScript.instance;
        // Needs an object named "txtAcertos" in the scene; the counters are read once here.
        GameObject.Find("txtAcertos").GetComponent<Text>().text = "You got " + QuestionsController.QAcertos + "/" + QuestionsController.QTotal;

        StartCoroutine(waitToFree());
    }

    /// <summary>
    /// Runs at most once, because showRightWrong blocks repeats, and never in pronuncia mode.
    /// </summary>
    public void ListQuestions(List<TypesClass.Questions> quests)
    {
        //EXIBIR QUESTOES
        if (!pronuncia)
        {
            if (!showRightWrong)
            {

                Transform scroll = transform.Find("Scroll Questoes").Find("Viewport").Find("Content");

                foreach (TypesClass.Questions quest in quests)
                {
                    Text questToList = Instantiate(objQuestion, scroll).GetComponent<Text>();

                    string optRight = "";
                    Debug.Log(quest.rightQuestion);
                    // rightQuestion picks option 1 to 4. Any other value leaves the correct-answer
                    // text empty.
                    switch (quest.rightQuestion)
                    {
                        case 1:
                            optRight = quest.op1;
                            break;
                        case 2:
                            optRight = quest.op2;
                            break;
                        case 3:
                            optRight = quest.op3;
                            break;
                        case 4:
                            optRight = quest.op4;
                            break;
                    }

                    // The statement is passed through ImgOnSentence, then cut to 24 characters
                    // with "..." appended. A 30-character statement shows its first 24 characters
                    // plus "...".
                    string questionImageFree = GlobalClasses.ImgOnSentence(quest.enunciado);
                    if (questionImageFree.Length > 24)
                    {
                        questionImageFree = questionImageFree.Remove(24);
                        questionImageFree += "...";
                    }
                    questToList.text = questionImageFree.Trim() + " - " + optRight;

                    if (!quest.answeredRight)
                    {
                        // Takes the first Image found in the row's hierarchy, which may be on the
                        // row itself.
                        Image imageToChange = questToList.gameObject.GetComponentInChildren<Image>();
                        imageToChange.sprite = wrongOpt;
                        imageToChange.color = colorWrong;

                    }


                }

                showRightWrong = true;
                List<RectTransform> childrenRect = new List<RectTransform>();
                // After the list is shown, every direct child moves 75 units up.
                for (int i = 0; i < transform.childCount; i++)
                {
                    childrenRect.Add(transform.GetChild(i).GetComponent<RectTransform>());
                }

                for (int i = 0; i < childrenRect.Count; i++)
                {
                    childrenRect[i].anchoredPosition += new Vector2(0, 75f);
                }
            }

        }
    }
    /// <summary>
    /// The 1.5-second delay keeps an early tap from skipping the score screen.
    /// </summary>
    IEnumerator waitToFree()
    {
        yield return new WaitForSecondsRealtime(1.5f);
        canEnd = true;
    }

    public void avancar()
    {
        if (canEnd)
        {
            if (!showRightWrong && !pronuncia)
            {
                // The restart button is disabled once the list is shown, so only avancar can leave
                // the screen from here.
                ListQuestions(GeneralScript.instance.questions);
                Button resetBtn = transform.Find("ReiniciarBtn").GetComponent<Button>();
                resetBtn.interactable = false;
            }
            else
            {
                // The counters are static, so they are cleared here or the next exercise would
                // start with this score. canEnd goes false so repeated taps are ignored.
                QuestionsController.QAcertos = 0;
                QuestionsController.QTotal = 0;
                general.FinishExercise();
                canEnd = false;
            }
        }
    }

    public void resetar()
    {
        if (canEnd)
        {
            // Does nothing unless GeneralScript's canRetry is set.
            if (general.canRetry)
            {
                QuestionsController.QAcertos = 0;
                QuestionsController.QTotal = 0;
                general.ResetExercise();
                canEnd = false;
            }
        }
    }
}
