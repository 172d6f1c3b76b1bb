/*
 * Requests the breaks-spines achievement and marks the ball as a lucky shot once every glass in
 * the list reports broken.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpineBreakAchievement : MonoBehaviour
{
    [SerializeField]
    private List<GlassController> spineList;

    [SerializeField] TheBall ball;

    private void Start()
    {
        spineList.ForEach(s => s.glassBroken += OnSpineBreak);
    }

    private void OnDestroy()
    {
        spineList.ForEach(s => s.glassBroken -= OnSpineBreak);
    }

    private void OnSpineBreak()
    {
        // Recounts the whole list on each break instead of keeping a counter, so the order of
        // breaks and repeated events cannot skew the result.
        int brokenCount = 0;
        for (int i = 0; i < spineList.Count; i++)
        {
            if (spineList[i].broken)
            {
                brokenCount++;
            }
        }

        if (brokenCount == spineList.Count)
        {
            ball.SetLuckyShot();

            // Without a manager, the lucky-shot mark still applies and only the request is
            // skipped.
            if (AchievementManager.instance != null)
            {
                AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.BreaksSpines);
            }
        }
    }
}
