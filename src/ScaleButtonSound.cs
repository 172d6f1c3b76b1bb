/*
 * Shows a 0–1 slider value as a rounded percentage label and forwards the clamped value to
 * posChange. For example, 0.456 shows "46%" and passes 0.456.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScaleButtonSound : MonoBehaviour
{
    [SerializeField] private Text percentage;
    [SerializeField] private Slider slider;
    public Action<float> posChange;
    private const float SLIDE_PERCENTAGE = 0.05f;

    public void SetPos(float newPos)
    {
        float available = Mathf.Clamp(newPos, 0f, 1f);
        percentage.text = Mathf.RoundToInt(available * 100).ToString() + "%";
        if (posChange != null)
            posChange(available);
    }

    public void SetInitialValue(float value)
    {
        slider.value = value;
    }

}
