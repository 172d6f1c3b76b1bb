using System;
using UnityEngine;

/// <summary>
/// Runs the camera image through a grain material and moves the grain about ten times a second.
/// OnRenderImage blits through curMaterial when one is set and copies the frame unchanged
/// otherwise. Update writes a random grain position in [0, 0.5] and the fade value as grain alpha
/// each time the 0.1 second timer runs out.
/// </summary>
public class PostProcessing : MonoBehaviour
{
    [SerializeField] private Material curMaterial;

    private static readonly int _GRAIN_POSITION = Shader.PropertyToID("_GrainPosition");
    private static readonly int _GRAIN_ALPHA = Shader.PropertyToID("_GrainAlpha");
    [Range(0f, 1f)] public float fade;

    private float changeGrainTime;

    // Start is called before the first frame update
    void Start()
    {
        fade = 1f;
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        if (curMaterial != null)
        {
            Graphics.Blit(sourceTexture, destTexture, curMaterial);

            return;
        }

        Graphics.Blit(sourceTexture, destTexture);
    }

    private void Update()
    {
        changeGrainTime -= Time.deltaTime;

        // The timer starts at zero, so the first Update already sets the grain.
        if (changeGrainTime < 0 && curMaterial != null)
        {
            curMaterial.SetFloat(_GRAIN_POSITION, UnityEngine.Random.Range(0f, .5f));

            curMaterial.SetFloat(_GRAIN_ALPHA, fade);
            changeGrainTime = .1f;
        }
    }

    private void OnDestroy()
    {
        if (curMaterial != null)
        {
            // Puts the grain position back to 0 when the component is destroyed.
            curMaterial.SetFloat(_GRAIN_POSITION, 0);
        }
    }
}
