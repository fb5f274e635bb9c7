/*
 * Empty MonoBehaviour; adding it to an object adds no behaviour of its own.
 */
using UnityEngine;

public class ConfirmCoroutineRunning : MonoBehaviour
{
}
