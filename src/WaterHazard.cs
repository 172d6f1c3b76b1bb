/*
 * A delayed hazard that triggers when the given collider touches this object's collider; executing
 * it only reports the hazard as finished.
 */
using UnityEngine;

public class WaterHazard : DelayedHazard
{
    private Collider2D hazardCollider;


    private void Start()
    {
        hazardCollider = GetComponent<Collider2D>();
    }

    public override bool IsHazardTriggered(Collider2D col, Vector2 ballPosition)
    {
        return col.IsTouching(hazardCollider);
    }

    public override void ExecuteHazard(ZuckoController player,TheBall ball)
    {
        HazardFinished();
    }
}
