// Stand-in for UnityEngine.EventSystems: the EventSystem that keeps the selected object and, as its input module does with the default UI actions, moves the selection (or a selected slider) and presses the selected Button; the pointer handler interfaces.
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        private InputAction navigate;
        private InputAction submit;
        private Vector2? move;
        private bool submitted;

        public static EventSystem current => enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null;

        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject lastSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject != null)
                lastSelectedGameObject = currentSelectedGameObject;
            currentSelectedGameObject = selected;
        }

        private void OnEnable()
        {
            enabledSystems.Add(this);
            if (navigate == null)
            {
                navigate = new InputAction("Navigate", InputActionType.Value, "<Gamepad>/leftStick");
                navigate.AddBinding("<Gamepad>/dpad");
                navigate.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow")
                    .With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
                navigate.started += context => move = context.ReadValue<Vector2>();
                submit = new InputAction("Submit", InputActionType.Button, "<Keyboard>/enter");
                submit.AddBinding("<Gamepad>/buttonSouth");
                submit.performed += context => submitted = true;
            }
            navigate.Enable();
            submit.Enable();
        }

        private void OnDisable()
        {
            enabledSystems.Remove(this);
            navigate.Disable();
            submit.Disable();
        }

        // As the input module does, after the actions' own callbacks, in the frame's update.
        private void Update()
        {
            if (move != null)
                Navigate(move.Value);
            if (submitted)
                Submit();
            move = null;
            submitted = false;
        }

        // Explicit navigation only: automatic navigation would need the layout, which nothing computes here. A slider takes a
        // move along it that leads to no other control as a step of a tenth of its range.
        private void Navigate(Vector2 direction)
        {
            var selected = currentSelectedGameObject != null ? currentSelectedGameObject.GetComponent<Selectable>() : null;
            if (selected == null || selected.navigation.mode != Navigation.Mode.Explicit)
                return;
            var navigation = selected.navigation;
            var across = Mathf.Abs(direction.x) > Mathf.Abs(direction.y);
            var next = across
                ? direction.x > 0f ? navigation.selectOnRight : navigation.selectOnLeft
                : direction.y > 0f ? navigation.selectOnUp : navigation.selectOnDown;
            if (next == null && across && selected is Slider slider)
                slider.value += Mathf.Sign(direction.x) * (slider.maxValue - slider.minValue) * 0.1f;
            else if (next != null && next.isActiveAndEnabled)
                SetSelectedGameObject(next.gameObject);
        }

        private void Submit()
        {
            var button = currentSelectedGameObject != null ? currentSelectedGameObject.GetComponent<Button>() : null;
            if (button != null && button.isActiveAndEnabled && button.interactable)
                button.onClick.Invoke();
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
