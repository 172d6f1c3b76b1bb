/*
 * Four seconds after Start, sends the camera to textCameraTransform at depth -25, passing 4 and no
 * completion callback.
 */
using VeldeFen;

using UnityEngine;


public class FinalSceneController : MonoBehaviour {
    private const float CAMERA_Z = -25f;

    [SerializeField] private Transform textCameraTransform;
    
    private CameraController cameraController;

    void Start() {
        cameraController = FindObjectOfType<CameraController>();
        Invoke(nameof(GoUp), 4);
    }

    private void GoUp() {
        cameraController.GoToCinematicView(textCameraTransform.position, CAMERA_Z, 4, null);
    }
}
