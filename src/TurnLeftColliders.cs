/*
 * Collects the BoxCollider2D of each direct child in Awake and reports whether a point lies inside
 * any of them. ShouldTurnLeft returns true on the first overlap, and false when no collider holds
 * the point or the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurnLeftColliders : MonoBehaviour
{
    private List<BoxCollider2D> colliders;
    private void Awake()
    {
        this.colliders = new List<BoxCollider2D>();
        for ( int i = 0; i < this.gameObject.transform.childCount; i++)
        {
            this.colliders.Add(this.gameObject.transform.GetChild(i).GetComponent<BoxCollider2D>());
        }
    }

    public bool ShouldTurnLeft(Vector2 position)
    {
        foreach ( var collider in this.colliders)
        {
            if ( collider.OverlapPoint(position))
            {
                return true;
            }
        }
        return false;
    }
}
