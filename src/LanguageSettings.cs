/*
 * Builds a grid of language buttons from the localization manager's language list and keeps their
 * selected state in step with the current language. Start creates one button per language, wires
 * keyboard or gamepad navigation as if the grid had three columns, and links the language tab down
 * to the first button. Clicking a button calls ChangeLanguage, which switches the language and
 * re-marks the buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSettings : SettingsHorizontalScrollElement
{
	[SerializeField]
	private Button languageTab;

	[SerializeField]
	private LanguageButton prefabButton;

	[SerializeField]
	private GridLayoutGroup grid;

	private const string languageKey = "Language";

	private List<LanguageButton> allLanguages;

	private void Start()
	{
		this.allLanguages = new List<LanguageButton>();
		for (int i = 0; i < LocalizationManager.instance.languageList.Count; i++)
		{
			LanguageButton button = UnityEngine.Object.Instantiate<LanguageButton>(this.prefabButton);
			// Declared inside the loop so each click delegate captures its own language rather
			// than the last one.
			SystemLanguage tempLanguage = LocalizationManager.instance.languageList[i].languageID;
			// The lookup key is the enum name plus the suffix, for example English gives
			// "EnglishLanguage".
			string localizedValue = LocalizationManager.instance.GetLocalizedValue(tempLanguage.ToString() + languageKey);
			button.SetSelected(tempLanguage == LocalizationManager.instance.currentLanguage);
			button.SetUp(localizedValue, delegate()
			{
				this.ChangeLanguage(tempLanguage);
			});
			button.transform.SetParent(this.grid.transform);
			button.transform.localScale = Vector3.one;
			button.gameObject.SetActive(true);
			this.allLanguages.Add(button);
			if (i == 0)
			{
				Navigation navigation = this.languageTab.navigation;
				navigation.selectOnDown = button.button;
				this.languageTab.navigation = navigation;
				this.firstToFocus = button.gameObject;
			}
		}
		for (int j = 0; j < this.allLanguages.Count; j++)
		{
			LanguageButton languageButton = this.allLanguages[j];
			if (j > 0)
			{
				languageButton.SetNavigation(this.allLanguages[j - 1].button, UIPanelNavigation.NavigationDirection.LEFT);
			}
			if (j < this.allLanguages.Count - 1)
			{
				languageButton.SetNavigation(this.allLanguages[j + 1].button, UIPanelNavigation.NavigationDirection.RIGHT);
			}
			// Up and down step by three buttons. With seven buttons, index 4 goes up to 1 and has
			// no down, since 4 is not below 7 - 3.
			if (j > 2)
			{
				languageButton.SetNavigation(this.allLanguages[j - 3].button, UIPanelNavigation.NavigationDirection.UP);
			}
			if (j < this.allLanguages.Count - 3)
			{
				languageButton.SetNavigation(this.allLanguages[j + 3].button, UIPanelNavigation.NavigationDirection.DOWN);
			}
		}
	}

	public void ChangeLanguage(SystemLanguage newLanguage)
	{
		if (newLanguage == LocalizationManager.instance.currentLanguage)
		{
			return;
		}
		LocalizationManager.instance.ChangeLanguage(newLanguage, true);
		// Buttons are matched to languages by index, so this relies on allLanguages having been
		// built by Start in languageList order.
		for (int i = 0; i < LocalizationManager.instance.languageList.Count; i++)
		{
			SystemLanguage languageID = LocalizationManager.instance.languageList[i].languageID;
			this.allLanguages[i].SetSelected(languageID == LocalizationManager.instance.currentLanguage);
		}
	}
}
