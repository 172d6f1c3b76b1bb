/*
 * When a collider tagged Ball hits this object, marks the referenced ball as a lucky shot and
 * requests the hitting-the-bar achievement.
 */
using UnityEngine;

public class HitBarAchievement : MonoBehaviour
{
    [SerializeField] private TheBall ball;

    private void OnCollisionEnter2D(Collision2D other)
    {
        if(other.gameObject.CompareTag("Ball"))
        {
            ball.SetLuckyShot();
            AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.HittingTheBar);
        }
    }
}
