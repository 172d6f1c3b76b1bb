/*
 * Handles the golfer crossing a vertical divider in ruins, triggered when golfer and ball are on
 * opposite sides of the divider's x. Execution raises a corner object by 20 units and sends the
 * camera to the golfer at z -25. Once there, the black cover is hidden, a flare shown, and the
 * golfer walks to the ball while LateUpdate keeps the camera on him, toggles reverb and radio
 * signal around a second divider and sets a sound volume by height. On arrival every change is
 * undone and control finishes.
 */
using VeldeFen.GolfClubWasteland.Audio;
using UnityEngine;

public class RuinController : ControlObjectFinished
{
    private const float CAMERA_Z = -25f;

    [SerializeField] private Transform dividerLine;
    [SerializeField] private Transform reverbZoneDividerLine;
    [SerializeField] private GameObject uperRightCorner;
    [SerializeField] private GameObject blackCover;
    [SerializeField] private GameObject flare;
    [SerializeField] private FmodReverbZone reverbZone;
    [SerializeField] private UrsulaController ursulaController;
    private TheBall ball;
    private CameraController cameraController;
    private bool setFixedCamera;

    protected void Start()
    {
        ball = FindObjectOfType<TheBall>();
        cameraController = FindObjectOfType<CameraController>();
        flare.SetActive(false);
    }

    void LateUpdate()
    {
        // Skipped while time scale is zero, so camera and audio stay put during a pause.
        if (setFixedCamera && Time.timeScale > 0.0f)
        {
            cameraController.CinematicShowAt(zucko.transform.position, CAMERA_Z);

            // The IsOn checks make each crossing of the reverb line switch once rather than every
            // frame; going up restores the radio signal, going down loses it.
            if (zucko.transform.position.y > reverbZoneDividerLine.position.y && reverbZone.IsOn)
            {
                reverbZone.SwitchReverbSlowly();
                Radio.instance.SignalEstablished();
            }
            else if (zucko.transform.position.y < reverbZoneDividerLine.position.y && reverbZone.IsOn == false)
            {
                reverbZone.SwitchReverbSlowly();
                Radio.instance.SignalLost();
            }

            // Volume is 1 at or below the divider's y, 0 at five or more units above, linear
            // between: divider y 0 and golfer y 2.5 give 0.5.
            ursulaController.SetSoundVolume(Mathf.Clamp01((dividerLine.position.y + 5f - zucko.transform.position.y) / 5f));
        }
    }

    public override void ExecuteControl()
    {
        // Undone by the matching subtraction on arrival; the two amounts must stay equal.
        uperRightCorner.transform.position += Vector3.up * 20f;
        cameraController.GoToCinematicView(zucko.transform.position, CAMERA_Z, 2f, StartMoving);
    }

    private void StartMoving()
    {
        blackCover.SetActive(false);
        flare.SetActive(true);
        setFixedCamera = true;

        zucko.MoveToBall(ball.transform.position, () =>
        {
            blackCover.SetActive(true);
            flare.SetActive(false);
            setFixedCamera = false;
            ControlFinished();
            uperRightCorner.transform.position -= Vector3.up * 20f;

            // Restores full volume, since LateUpdate stops adjusting it once the camera is
            // released.
            ursulaController.SetSoundVolume(1f);
        }, null, false, false, false);
    }

    public override bool IsControlObjectTriggered(Collider2D col)
    {
        // True only when golfer and ball are strictly on opposite sides; either one exactly on the
        // line does not trigger.
        return (zucko.transform.position.x < dividerLine.position.x && ball.transform.position.x > dividerLine.position.x) ||
            (zucko.transform.position.x > dividerLine.position.x && ball.transform.position.x < dividerLine.position.x);
    }
}
