/*
 * Counts how many listed sale signs the ball hits and requests the hit-all-signs achievement once
 * the count reaches the list size.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitSignsAchievement : MonoBehaviour
{
    [SerializeField]
    private List<SaleSign> signList;

    private int count;

    private void Start()
    {
        for (int i = 0; i < signList.Count; i++)
        {
            signList[i].OnBallHit = OnBallHitSign;
        }

        count = 0;
    }

    private void OnBallHitSign(SaleSign sign)
    {
        // Unhooking a sign after its first hit stops repeat hits on it from counting twice.
        sign.OnBallHit = null;
        count++;

        if(count >= signList.Count)
        {
            AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.HitAllSigns);
        }
    }
}
