/*
 * Rewards the golfer for idling inside a box. When the golfer switches into idle inside the box,
 * it asks him to wait and starts a five-second countdown, which any switch out of idle cancels. At
 * the end, the golfer plays a dance or the default achievement animation, and the achievement is
 * requested only when that call returns true.
 */
using System.Collections;
using UnityEngine;
using static AchievementManager;

public class IdleInZoneAchievement : MonoBehaviour
{
    /// <summary>
    /// One cached wait object is shared by all instances.
    /// </summary>
    private static readonly WaitForSeconds _IDLE_DELAY =
        new WaitForSeconds(5.0f);

    [SerializeField] private ZuckoController zucko;
    [SerializeField] private BoxCollider2D boxCollider2D;
    [SerializeField] private AchievementID achievementID;
    [Tooltip("Idle in Zone will trigger turning away and meditation by default. Set this to true if golfer should dance instead.")]
    [SerializeField] private bool isDance;

    private Coroutine countDownCoroutine;

    private void Start()
    {
        zucko.idleSwitch += ZuckoIdleSwitch;
    }

    private void OnDestroy()
    {
        zucko.idleSwitch -= ZuckoIdleSwitch;
    }

    private void ZuckoIdleSwitch(bool inIdle)
    {
        if (inIdle)
        {
            // The null check keeps repeated idle signals from starting a second countdown.
            if (boxCollider2D.bounds.Contains(zucko.GetPosition()) && countDownCoroutine == null)
            {
                zucko.WaitInIdle();
                countDownCoroutine = StartCoroutine(CountdownAchievement());
            }
        }
        else if (countDownCoroutine != null)
        {
            // Leaving idle before five seconds cancels the reward; the next idle starts over from
            // zero.
            StopCoroutine(countDownCoroutine);
            countDownCoroutine = null;
        }
    }

    private IEnumerator CountdownAchievement()
    {
        yield return _IDLE_DELAY;

        if (zucko.DoAchievementAnimation(isDance))
        {
            TriggerAchievement(achievementID);
        }

        // Cleared so a later idle can start a fresh countdown.
        countDownCoroutine = null;
    }

    private static void TriggerAchievement(AchievementID achievement)
    {
        instance.TryToTriggerAchievement(achievement);
    }
}
