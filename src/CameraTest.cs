/*
 * Each time this object is enabled, a coroutine moves it over two seconds from startPos straight
 * to the same x and z at a fixed height, while postProcesing.fade falls from 1 to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CameraTest : MonoBehaviour
{
    public PostProcessing postProcesing;
    private readonly float y = 12.89f;

    public Vector3 startPos;

    private void OnEnable()
    {
        StartCoroutine(move());
    }

    private IEnumerator move()
    {
        var animTime = 2f;

        var startTime = Time.time;
        var normalizedTime = 0f;

        var endPos = new Vector3(startPos.x, y,
            startPos.z);


        while (normalizedTime < 1)
        {
            postProcesing.fade = 1 - normalizedTime;
            transform.position = Vector3.Lerp(startPos, endPos, normalizedTime);
            yield return null;
            // Time is sampled after the yield, so the first frame always shows startPos with fade
            // 1. The loop can end above 1, so the lines after it set the exact end values.
            normalizedTime = (Time.time - startTime) / animTime;
        }

        postProcesing.fade = 0f;
        transform.position = endPos;
    }
}
