/*
 * Draws a row of dots, one for each level up to and including the first level with a score of 0
 * (fewer in a demo build), and slides the row by currentPos from 0 to 1, scaling and fading each
 * dot by its distance from the view center. Dots are created in OnEnable and kept across enables,
 * with only missing ones added. A cloud sync switches the object off and on to rerun OnEnable, and
 * Update applies the position every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;

public class HorziontalScrollIndicator : MonoBehaviour {

    [SerializeField] Image dotPrefab;
    [SerializeField] RectTransform content;

    [Range(0f, 1f)]
    public float currentPos;

    float zeroPos;
    float endPos;

    readonly float maxDistance = 100f;

    List<Image> dotsList;

    void Start() {
        CloudSyncManager.instance.onCouldSyncedChange += RefreshUIOnSync;
    }

    void OnDestroy() {
        CloudSyncManager.instance.onCouldSyncedChange -= RefreshUIOnSync;
    }

    void RefreshUIOnSync() {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    void OnEnable() {
        if (dotsList == null) {
            dotsList = new List<Image>();
        }

        // Starts at the last index and stops at the first level with a score of 0; for example,
        // scores 5, 3, 0 give index 2, which means three dots.
        int latstPlayed = GameManager.instance.GetSceneListItems().Count - 1;
        for (int i = 0; i < GameManager.instance.GetSceneListItems().Count; i++) {
            if (GameManager.instance.GetLevelScore(GameManager.instance.GetSceneListItems()[i].FileName) == 0) {
                latstPlayed = i;
                break;
            }

            if (i == GameManager.instance.GetSceneListItems().Count - 1) {
                latstPlayed = i;
            }
        }

        int numOfDots = latstPlayed + 1;
        if (Utils.IsDemoBuild() && numOfDots >= Utils.NUM_OF_DEMO_LEVELS) {
            numOfDots = Utils.NUM_OF_DEMO_LEVELS;
        }

        // Width is reset to the dots that already exist; each new dot below adds one dot width.
        content.sizeDelta = new Vector2(dotsList.Count * dotPrefab.rectTransform.sizeDelta.x, dotPrefab.rectTransform.sizeDelta.y);

        for (int i = dotsList.Count; i < numOfDots; i++) {
            Image instance = Instantiate(dotPrefab);
            instance.transform.SetParent(content);
            // Dot i is centered at half a width plus i widths; with a width of 40, dot 2 sits at
            // 100.
            instance.rectTransform.anchoredPosition = new Vector2(dotPrefab.rectTransform.sizeDelta.x / 2f + i * dotPrefab.rectTransform.sizeDelta.x, 0f);
            instance.gameObject.SetActive(true);
            content.sizeDelta += Vector2.right * dotPrefab.rectTransform.sizeDelta.x;

            dotsList.Add(instance);
        }

        zeroPos = 0f;
        // At currentPos 1 the last dot sits where the first dot starts; for example, 5 dots of
        // width 40 give -160.
        endPos = zeroPos - (numOfDots - 1) * dotPrefab.rectTransform.sizeDelta.x;
    }

    void Update() {
        content.anchoredPosition = new Vector2(Mathf.Lerp(zeroPos, endPos, currentPos), content.anchoredPosition.y);
        SetElements(currentPos);
    }

    void SetElements(float pos) {
        // The point in content space currently under the first dot's slot; with currentPos 0.5 and
        // endPos -160, content x is -80, so the center is 100 and dot 2 is at full size.
        float center = dotPrefab.rectTransform.sizeDelta.x / 2f - content.anchoredPosition.x;
        foreach (var item in dotsList) {
            float distance = Mathf.Abs(item.rectTransform.anchoredPosition.x - center);
            // Lerp clamps, so dots 100 or more units from the center shrink to scale 0.
            float progress = Mathf.Lerp(1f, 0f, distance / maxDistance);
            item.transform.localScale = Vector3.one * progress;
            // Alpha tops out at 0.9 for the centered dot.
            item.color = new Color(1f, 1f, 1f, progress * 0.9f);
        }
    }
}
