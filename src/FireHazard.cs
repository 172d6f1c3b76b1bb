/*
 * Hazard that triggers while the ball's collider touches the collider on this object and finishes
 * at once with no other effect.
 */
using UnityEngine;

public class FireHazard : DelayedHazard
{
    private Collider2D hazardCollider;

    // Start is called before the first frame update
    private void Start()
    {
        hazardCollider = GetComponent<Collider2D>();
    }

    public override bool IsHazardTriggered(Collider2D col, Vector2 ballPosition)
    {
        // IsTouching reflects contacts from the last physics step, so a ball that just arrived may
        // not count yet.
        return col.IsTouching(hazardCollider);
    }

    public override void ExecuteHazard(ZuckoController player, TheBall ball)
    {
        HazardFinished();
    }
}
