using UnityEngine;

public class MaskController : MonoBehaviour
{
    [SerializeField] private bool enableIn = true;

    private GameObject player;
    [SerializeField] private Collider2D collider2D;
    private SpriteMask spriteMask;
    // Start is called before the first frame update
    void Start()
    {
        spriteMask = GetComponent<SpriteMask>();
        player = FindObjectOfType<ZuckoController>().gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (collider2D.OverlapPoint(player.transform.position))
        {
            spriteMask.enabled = enableIn;
        }
        else
        {
            spriteMask.enabled = !enableIn;
        }
    }
}
