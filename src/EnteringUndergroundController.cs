/*
 * Switches a reverb zone and the radio signal as the zucko object crosses undergroundLimit's x.
 * With reverb off, moving right of that x switches reverb and reports signal lost; with reverb on,
 * moving left of it switches reverb and reports signal established. Start and ResetState both turn
 * reverb off instantly, and ResetState also re-establishes the signal when reverb was on.
 */
using VeldeFen.GolfClubWasteland.Audio;
using UnityEngine;

public class EnteringUndergroundController : ResetableGameObject
{
    [SerializeField] private FmodReverbZone reverbZone;
    [SerializeField] private ZuckoController zucko;
    [SerializeField] private Transform undergroundLimit;

    public override void ResetState()
    {
        if (reverbZone.IsOn)
        {
            Radio.instance.SignalEstablished();
            reverbZone.SwitchInstant(false);
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
        reverbZone.SwitchInstant(false);
    }

    // Update is called once per frame
    private void Update()
    {
        if (reverbZone.IsOn)
        {
            if (zucko.GetPosition().x < undergroundLimit.position.x)
            {
                reverbZone.SwitchReverbSlowly();
                Radio.instance.SignalEstablished();
            }
        }
        else
        {
            if (zucko.GetPosition().x > undergroundLimit.position.x)
            {
                reverbZone.SwitchReverbSlowly();
                Radio.instance.SignalLost();
            }
        }
    }
}
