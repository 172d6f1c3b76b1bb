/*
 * Top-level input contract: toggles HUD, shot and overall input, and advances through InputUpdate
 * with elapsed time.
 */
namespace com.veldefen.input
{
    public interface IInput
    {
        void SetEditorDebugTools(DebugCircle debugCircle);

        void EnableHUD(bool enable);
        void EnableShotInput(bool enable);
        void EnableInput();
        void DisableInput();

        void InputUpdate(float deltaTime);
    }
}
