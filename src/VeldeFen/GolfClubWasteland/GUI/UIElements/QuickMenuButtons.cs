/*
 * Drives a collapsible quick menu. Show resets it to the collapsed state, with only the open
 * button visible. ShowButtons animates the open button away and then reveals the close button and
 * every menu button. CloseButtons reverses this, bringing the open button back after the close
 * button's hide animation completes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldeFen.GolfClubWasteland.GUI.UIElements
{
    public class QuickMenuButtons : MonoBehaviour
    {
        [SerializeField] TweenFadeButtons[] buttons;
        [SerializeField] OpenCloseMenuButton openButton;
        [SerializeField] OpenCloseMenuButton closeButton;
        public Button OpenButton => openButton.GetButton();

        public void Show()
        {
            gameObject.SetActive(true);
            closeButton.gameObject.SetActive(false);
            foreach (var button in buttons)
                button.gameObject.SetActive(false);
            openButton.gameObject.SetActive(true);
            openButton.AnimateShow();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void CloseButtons()
        {
            // The open button returns only after the close button finishes hiding, while the menu
            // buttons hide in parallel.
            closeButton.AnimateHide(() =>
            {
                closeButton.gameObject.SetActive(false);
                openButton.gameObject.SetActive(true);
                openButton.AnimateShow();
            });

            foreach (var button in buttons) {
                // Each iteration captures its own loop variable, so each callback deactivates the
                // button that finished animating.
                button.AnimateHide(() => { button.gameObject.SetActive(false); });
            }
        }

        public void ShowButtons()
        {
            // The reported name is "show_buttons_panel" followed directly by the GameObject name,
            // with no separator.
            AnayliticManager.ReportScreenVisit("show_buttons_panel" +this.gameObject.name);
            openButton.AnimateHide(() =>
            {
                openButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(true);
                closeButton.AnimateShow();
                // Menu buttons appear only inside the open button's completion callback, after it
                // has fully hidden.
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].gameObject.SetActive(true);
                    buttons[i].AnimateShow();
                }
            });
        }
    }
}
