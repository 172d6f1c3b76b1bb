/*
 * Sends the player to this object's position through MoveZuckoTo, wrapping the optional callback
 * so a null one is skipped.
 */
using UnityEngine;

public class WalkOutOfCourse : MonoBehaviour
{
    private ZuckoController player;
    
    void Start()
    {
        player = FindObjectOfType<ZuckoController>();
    }

    public void WalkOut(System.Action callback)
    {
        player.MoveZuckoTo(this.transform.position, () => { if (callback != null) callback(); }, null, true);
    }
}
