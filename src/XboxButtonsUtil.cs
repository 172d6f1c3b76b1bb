/*
 * MonoBehaviour whose public ChangeUser method can be hooked to UI events.
 */
using UnityEngine;

public class XboxButtonsUtil : MonoBehaviour
{
    public void ChangeUser()
    {
    }
}
