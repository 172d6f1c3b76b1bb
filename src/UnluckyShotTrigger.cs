/*
 * Marks the ball's current shot as unlucky when a ball-tagged collider enters this trigger,
 * caching the TheBall component from the first such contact.
 */
using UnityEngine;
using VeldeFen;

public class UnluckyShotTrigger : MonoBehaviour
{
    private TheBall ball;

    private void OnTriggerEnter2D(Collider2D col)
    {
        VeldeFen.Debug.Log.D($"OnTriggerEnter2D UNLUCKY SHOT");
        if ( col.tag.Equals("Ball")) {
            if ( ball == null )
            {
                ball = col.GetComponent<TheBall>();
            }
            ball.SetUnLuckyShot();
            VeldeFen.Debug.Log.D($"UNLUCKY SHOT");
        }
    }
}
