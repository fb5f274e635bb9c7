/*
 * A lesson card. SetInformation fills it from one lesson of a course: its name, a light colour
 * taken from MenuController, and whether it can be pressed. EnterClass then plays the menu's
 * entering animation from this card, and afterwards MenuController enters the stored lesson.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The card of one lesson in the menu; pressing it enters the lesson.
/// </summary>
public class ClassControl : MonoBehaviour
{
    private GlobalClasses.ClassDetailedInfo info;

    public void SetInformation(GlobalClasses.ClassInfo course, int index)
    {
        Text txtName = gameObject.GetComponentInChildren<Text>();
        Button button = GetComponent<Button>();

        // Cards past the course's lessons stay empty.
        if (index >= course.infos.Count)
        {
            txtName.text = "";
            button.interactable = false;
            return;
        }

        info = course.infos[index];
        txtName.text = info.name;

        MenuController.ColorGroup color = MenuController.instance.GetColor();
        if (color != null)
        {
            GetComponent<Image>().color = color.clara;
        }

        button.interactable = !info.disabled;
    }

    public void EnterClass()
    {
        StartCoroutine(enterClass());
    }

    IEnumerator enterClass()
    {
        // Runs only after SetInformation has stored a lesson; otherwise info is still null when it
        // is handed over.
        yield return StartCoroutine(Menu_EnterClass.instance.AnimeEnterClass(transform, GetComponent<Image>().color));

        MenuController.instance.EnterClass(info);
    }
}
