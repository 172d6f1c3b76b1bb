/*
 * Animates a status label through 'SYNCING', 'SYNCING.', 'SYNCING..' and 'SYNCING...', 0.2 seconds
 * per step, repeating while the object stays active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SyncingMessage : MonoBehaviour
{
    [SerializeField]
    Text message;

    /// <summary>
    /// One shared wait object is reused by every step and every instance, so no new one is
    /// allocated per dot.
    /// </summary>
    private static readonly WaitForSeconds _DOT_DELAY = new WaitForSeconds(0.2f);
    void Start()
    {
        StartCoroutine(DotsMessageEnumerator());
    }

    IEnumerator DotsMessageEnumerator()
    {
        while (gameObject.activeInHierarchy)
        {
            message.text = "SYNCING";
            yield return _DOT_DELAY;
            for (int i = 0; i < 3; ++i)
            {
                message.text += ".";
                yield return _DOT_DELAY;
            }
        }
    }
}
