/*
 * Fades a sprite shadow's alpha in at a given position, or out, over 0.3 seconds using a
 * coroutine. FadeOut detaches the shadow from its parent so it stays put while fading, and FadeIn
 * restores the parent cached in Start. Both calls rely on the renderer or parent that Start
 * caches.
 */
using UnityEngine;
using System.Collections;

public class ShadowController : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private Transform realParent;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = this.GetComponent<SpriteRenderer>();
        realParent = this.transform.parent;
    }

    public void FadeIn(Vector3 position)
    {
        this.transform.position = position;
        this.transform.parent = realParent;
        StartCoroutine(this.AnimateAlphaToCoroutine(1f));
    }

    public void FadeOut()
    {
        this.transform.parent = null;
        StartCoroutine(this.AnimateAlphaToCoroutine(0f));
    }

    private IEnumerator AnimateAlphaToCoroutine(float alpha) 
    {
        float startTime = Time.time;
        float startAlpha = spriteRenderer.color.a;
        float moveTime = 0.3f;
        while (Time.time - startTime < moveTime) 
        {
            float t = Mathf.Lerp(startAlpha, alpha, (Time.time - startTime) / moveTime);
            Color tempColor = spriteRenderer.color;    
            tempColor.a = t;
            spriteRenderer.color = tempColor;
            yield return Commons.CommonConstants.WAIT_FOR_END_OF_FRAME;
        }
        // Inside the loop the lerp fraction stays below 1, so the exact target alpha is written
        // once after the loop ends.
        Color color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }
}
