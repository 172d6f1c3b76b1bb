/*
 * Connects a slider to a sensitivity value. The slider runs from minScale to maxScale. posChange
 * receives that value normalized to 0–1, and the label shows the raw value times ten, so at the
 * defaults 5.5 gives 0.5 and "55%".
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScaleButtonSensitivity : MonoBehaviour
{
    [SerializeField] private Text percentage;
    [SerializeField] private Slider slider;
    [SerializeField] private float minScale = 1f;
    [SerializeField] private float maxScale = 10f;
    public Action<float> posChange;

    private void Start()
    {
        slider.onValueChanged.AddListener(SetPos);
        slider.minValue = minScale;
        slider.maxValue = maxScale;
    }

    public void SetPos(float newPos)
    {

        Debug.Log("SETANDO PÒSSSSS: " + newPos.ToString());
        float newPerc = Mathf.InverseLerp(minScale, maxScale, newPos);
        percentage.text = Mathf.RoundToInt(newPos * 10f).ToString() + "%";
        if (posChange != null)
            posChange(newPerc);
    }

    public void SetInitialValue(float value)
    {
        // Maps a stored 0–1 value back to the slider range. For example, 0.5 becomes 5.5 with the
        // defaults.
        value = Mathf.Lerp(minScale, maxScale, value);
        slider.value = value;
        percentage.text = Mathf.RoundToInt(value * 10f).ToString() + "%";
    }

}
