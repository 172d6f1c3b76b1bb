/*
 * Highlights the selected settings tab and reacts to language changes. SetSelected shows the
 * chosen label at full alpha and the others at half alpha, and shows only that tab's indicator.
 * After a language change, reloadText spreads layout rebuilds over several end-of-frame waits so
 * that relocalized labels get measured again.
 */
using System.Collections;
using System.Collections.Generic;
using Commons;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScrollIndicator : MonoBehaviour
{
    [SerializeField] private RectTransform content;
    [Range(0f, 1f)] public float currentPos = 0f;
    [SerializeField] private List<Text> optionsList;
    [SerializeField] private List<Image> indicatorList;

    private readonly float maxDistance = 300f;
    private float spacing;

    private void Start()
    {
        spacing = content.GetComponent<HorizontalLayoutGroup>().spacing;
        LocalizationManager.instance.onLanguageChange += reloadTextDelay;
    }

    private void OnDestroy()
    {
        LocalizationManager.instance.onLanguageChange -= reloadTextDelay;
    }

    public void SetSelected(int index)
    {
        // indicatorList needs at least as many entries as optionsList, because it is indexed by
        // the same i.
        for (int i = 0; i < optionsList.Count; i++)
        {
            Text text = optionsList[i];
            text.color = new Color(1f, 1f, 1f, i == index ? 1f : 0.5f);
            indicatorList[i].gameObject.SetActive(i == index);
        }
    }

    private void reloadTextDelay()
    {

        // Starting a coroutine on an inactive object fails, so language changes while hidden are
        // ignored.
        if (this.gameObject.activeInHierarchy)
            StartCoroutine(reloadText());
    }

    private IEnumerator reloadText()
    {
        yield return CommonConstants.WAIT_FOR_END_OF_FRAME;

        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        // Each step rebuilds the layout, then nudges currentPos and reapplies it. Over the whole
        // sequence the changes are +0.01, +0.01, -0.01, +0.02 and -0.02, so currentPos ends 0.01
        // above its starting value.
        currentPos += 0.01f;
        SetElements(currentPos);

        yield return CommonConstants.WAIT_FOR_END_OF_FRAME;

        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        currentPos += 0.01f;
        SetElements(currentPos);

        yield return CommonConstants.WAIT_FOR_END_OF_FRAME;

        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        currentPos -= 0.01f;
        SetElements(currentPos);

        yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
        currentPos += 0.02f;
        SetElements(currentPos);
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        currentPos -= 0.02f;
        SetElements(currentPos);
    }

    private void SetElements(float pos)
    {
        foreach (Text t in optionsList)
        {
            float dist = Mathf.Abs(t.rectTransform.anchoredPosition.x + content.anchoredPosition.x);
            float fontSize = Mathf.Lerp(1f, 0.2f, dist / maxDistance);
        }
    }
}
