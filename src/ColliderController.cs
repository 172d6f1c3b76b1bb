/*
 * Sets a collider to the opposite of enableOrDisable at Start, then to enableOrDisable once a
 * collider tagged "Ball" enters this object's trigger.
 */
using UnityEngine;

public class ColliderController : MonoBehaviour
{
    [SerializeField] private Collider2D myCollider2D;
    [SerializeField] private bool enableOrDisable;

    // true -> enable, false -> disable
    private void Start()
    {
        myCollider2D.enabled = !enableOrDisable;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Ball"))
        {
            myCollider2D.enabled = enableOrDisable;
        }
    }
}
