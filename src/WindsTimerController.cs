/*
 * Starts one coroutine per entry in windsOnTime. Each coroutine waits its delay, toggles its wind
 * and schedules itself again, waiting the on time after switching on and the off time after
 * switching off. All three arrays are read with the same index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindsTimerController : MonoBehaviour
{
	[SerializeField]
	private WindDirectional[] winds;

	[SerializeField] 
	private float[] windsOnTime;

    [SerializeField]
    private float[] windOffTime;

    private void Awake()
    {
        for ( int i = 0; i < windsOnTime.Length; i++)
        {
            StartCoroutine(this.ControlWind(i, windsOnTime[i]));
        }
    }

    private IEnumerator ControlWind(int index, float time)
    {
        yield return new WaitForSeconds(time);
        float waitTime = 0f;
        if ( this.winds[index].Switch() )
        {
            waitTime = this.windsOnTime[index];
        }
        else
        {
            waitTime = this.windOffTime[index];
        }
        StartCoroutine(this.ControlWind(index, waitTime));
    }
}
