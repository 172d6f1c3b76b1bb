/*
 * A language-choice button that shows a label, runs a click action, marks itself as selected and
 * links keyboard or gamepad navigation explicitly, one direction per call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour
{
    public Button button;

    [SerializeField] private Text label;
    [SerializeField] private GameObject selectedMark;

    public void SetUp(string text, Action onClick)
    {
        label.text = text;
        // Each call adds another listener, so calling SetUp twice runs onClick twice per click.
        button.onClick.AddListener(() => onClick());
    }

    public void SetSelected(bool selected)
    {
        selectedMark.SetActive(selected);
    }

    public void SetNavigation(Selectable selectable, UIPanelNavigation.NavigationDirection direction)
    {
        // Navigation is a struct, so this copy is changed and then written back. Links set by
        // earlier calls for other directions are kept.
        Navigation navigation = button.navigation;
        navigation.mode = Navigation.Mode.Explicit;
        switch (direction)
        {
            case UIPanelNavigation.NavigationDirection.UP:
                navigation.selectOnUp = selectable;
                break;
            case UIPanelNavigation.NavigationDirection.DOWN:
                navigation.selectOnDown = selectable;
                break;
            case UIPanelNavigation.NavigationDirection.LEFT:
                navigation.selectOnLeft = selectable;
                break;
            case UIPanelNavigation.NavigationDirection.RIGHT:
                navigation.selectOnRight = selectable;
                break;
        }
        button.navigation = navigation;
    }
}
