/*
 * Two static counts, of right answers and of questions, shared across scripts.
 */
using UnityEngine;

public class QuestionsController : MonoBehaviour
{
    public static int QAcertos;
    public static int QTotal;
}
