/*
 * Speeds up the scene's ball when it enters this ramp's trigger while moving right faster than 1
 * unit per second.
 */
using VeldeFen.Debug;
using UnityEngine;

public class RampaScript : MonoBehaviour {

    private Collider2D ballEnterRamp;
    private TheBall ball;

	void Start () {
	    ball = FindObjectOfType<TheBall>();
	}


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.tag.Equals("Ball"))
        {
            return;
        }
        Log.D(ball.GetVelocity());

        if (ball.GetVelocity().x > 1)
            ball.Faster(2.3f);
    }
}
