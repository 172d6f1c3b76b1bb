/*
 * Indexes the child zones in Awake into two parallel lists, so collider i and WalkingZone i always
 * come from the same child. Both queries test points against those colliders in child order, so
 * where zones overlap the first matching child wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class WalkingZones : MonoBehaviour
{
    private List<BoxCollider2D> walkingZonesColliders;
    private List<WalkingZone> walkingZones;

    private void Awake()
    {
        this.walkingZonesColliders = new List<BoxCollider2D>();
        this.walkingZones = new List<WalkingZone>();
        for ( int i = 0; i < this.gameObject.transform.childCount; i++)
        {
            this.walkingZonesColliders.Add(this.gameObject.transform.GetChild(i).GetComponent<BoxCollider2D>());
            this.walkingZones.Add(this.gameObject.transform.GetChild(i).GetComponent<WalkingZone>());
        }
    }

    public bool AreInSameZone(Vector2 zuckoPosition, Vector2 ballPosition)
    {
        foreach (var zoneCollider in this.walkingZonesColliders)
        {
            if (zoneCollider.OverlapPoint(zuckoPosition))
            {
                if (zoneCollider.OverlapPoint(ballPosition))
                {
                    return true;
                }
                // Only the first zone that holds the first point is checked. If the ball is
                // outside that zone, the search stops and returns false.
                break;
            }
        }
        return false;
    }

    public float VerticalCameraPositionRatio(Vector2 ballPosition)
    {
        for (int i = 0; i < this.walkingZonesColliders.Count; i++)
        {
            if (this.walkingZonesColliders[i].OverlapPoint(ballPosition))
            {
                // A child without a WalkingZone falls back to the default ratio.
                return this.walkingZones[i] != null ? this.walkingZones[i].GetVerticalCameraRatio() : WalkingZone.DEFAULT_VERTICAL_CAMERA_RATIO;
            }
        }
        return WalkingZone.DEFAULT_VERTICAL_CAMERA_RATIO;
    }
}
