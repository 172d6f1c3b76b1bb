/*
 * Holds one step's direction, signed speed and limit, and reports when its local position has
 * reached that limit. SetStep assigns the direction before the speed because SetSpeed derives the
 * signed velocity from it. The class does not move itself; its position changes only through
 * SetPosition.
 */
using UnityEngine;

public class SingleStepController : MonoBehaviour
{

    [SerializeField] private SpriteRenderer spriteRenderer;
    public EdgeCollider2D collider;

    public Vector2 limitTrigger { get; private set; }
    public Vector2 speed { get; private set; }
    public Direction currentDirection { get; private set; }

    private bool running;

    public enum Direction
    {
        UP, DOWN, RIGHT, LEFT
    };


    public void SetStep(Direction newDirection, Vector2 speed, Vector2 currentLimit)
    {
        currentDirection = newDirection;
        limitTrigger = currentLimit;

        // SetSpeed reads currentDirection, so it must be called after the assignment above.
        this.speed = SetSpeed(speed);
    }

    private Vector2 SetSpeed(Vector2 absoluteSpeed)
    {
        // Maps an absolute speed to a signed one: UP keeps both components, DOWN negates both,
        // RIGHT keeps only x and LEFT keeps only y; for example, (2,1) under DOWN becomes (-2,-1).
        switch (currentDirection)
        {
            case Direction.UP:
                return absoluteSpeed;
            case Direction.DOWN:
                return -absoluteSpeed;
            case Direction.RIGHT:
                return new Vector2(absoluteSpeed.x, 0);
            case Direction.LEFT:
                return new Vector2(0, absoluteSpeed.y);
            default:
                return Vector2.zero;
        }
    }


    public bool checkOffLimit()
    {
        // UP and DOWN need both axes past the limit, RIGHT tests x only and LEFT tests y only,
        // each inclusively, and any other direction returns false.
        switch (currentDirection)
        {
            case Direction.UP:
                if (transform.localPosition.x >= limitTrigger.x
                    && transform.localPosition.y >= limitTrigger.y)
                {
                    return true;
                }
                break;
            case Direction.DOWN:
                if (transform.localPosition.x <= limitTrigger.x 
                    && transform.localPosition.y <= limitTrigger.y)
                {
                    return true;
                }
                break;
            case Direction.RIGHT:
                if (transform.localPosition.x >= limitTrigger.x)
                {
                    return true;
                }
                break;
            case Direction.LEFT:
                if (transform.localPosition.y >= limitTrigger.y)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    public void SetOrderInlayer(int index)
    {
        spriteRenderer.sortingOrder = index;
    }

    public void SetPosition(Vector2 pos)
    {
        transform.localPosition = pos;
    }

    public Vector2 GetPositon()
    {
        return transform.localPosition;
    }
}
