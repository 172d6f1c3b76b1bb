using UnityEngine;

public class MaskControllerForBall : MonoBehaviour
{
    [SerializeField] private bool enableIn = true;
    [SerializeField] private GameObject ball;
    [SerializeField] private Collider2D collider2D;
    private SpriteMask spriteMask;
    // Start is called before the first frame update
    void Start()
    {
        spriteMask = GetComponent<SpriteMask>();
    }

    // Update is called once per frame
    void Update()
    {
        if (collider2D.OverlapPoint(ball.transform.position))
        {
            spriteMask.enabled = enableIn;
        }
        else
        {
            spriteMask.enabled = !enableIn;
        }
    }
}
