using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;

/// <summary>
/// The wiki of a level: one entry for each of its unlock scores; an entry reads once the best score
/// is at or below its unlock score, else it shows as locked. Select moves between the entries.
/// </summary>
public class WikiPanel : FadePanel
{
    [SerializeField] private Text levelTitle;
    [SerializeField] private Text entryText;

    private readonly List<string> entries = new List<string>();
    private int entry;

    public void ShowWIki(int level)
    {
        SceneListItem item = GameManager.Levels[level];
        int bestScore = GameManager.instance.GetBestLevelScore(item.FileName);
        levelTitle.text = LocalizationManager.instance.GetLocalizedValue(item.FileName);
        entries.Clear();
        foreach (int unlock in new[] { item.WikiUnlock1, item.WikiUnlock2 })
        {
            if (unlock > 0)
            {
                entries.Add(LocalizationManager.instance.GetLocalizedValue(bestScore > 0 && bestScore <= unlock ? "Wiki" + level + "_" + entries.Count : "wikiLocked"));
            }
        }
        ShowEntry(0);
        gameObject.SetActive(true);
    }

    private void ShowEntry(int index)
    {
        entry = Mathf.Clamp(index, 0, entries.Count - 1);
        entryText.text = entries.Count > 0 ? entries[entry] : "";
    }

    public void Close(Action callback)
    {
        InGameGui.instance.EnableFullScreenScroll();
        FadeOutContent(() =>
        {
            gameObject.SetActive(false);
            callback?.Invoke();
        });
    }

    public void Select(Vector2 direction)
    {
        ShowEntry(entry + Math.Sign(direction.x));
    }

    public void SelectCancel()
    {
    }
}
