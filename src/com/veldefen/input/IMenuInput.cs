/*
 * Menu contract: reports pause availability and whether a menu is open, opens the menu, and takes
 * confirm, cancel and selection commands.
 */
using UnityEngine;

namespace com.veldefen.input
{
    public interface IMenuInput
    {
        bool IsPauseAvailable { get; }
        bool IsInMenu { get; }

        void ShowMenu();

        void Confirm();
        void Cancel();
        void Select(Vector2 direction);
        void SelectCancel();
        void SecondarySelect(int direction);
    }
}
