/*
 * Applies saved graphics preferences to the running scene and tells each settings button whether
 * its effect may be used on this platform. One instance survives scene loads; SetUpLevelGraphics
 * fills in defaults when nothing is saved, then calls the per-effect toggle methods, which the
 * settings buttons also call after flipping a preference. Post-processing effects are switched on
 * the first PostProcessVolume's profile, grain through a PostProcessing component on the main
 * camera, and particles by playing or stopping the active ParticleSystems. Each toggle keeps its
 * effect off when the current platform's options mark it unavailable.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Belbelia
{
    public class GraphicSettingsManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake, so buttons can reach the manager without a reference.
        /// </summary>
        public static GraphicSettingsManager instance;
        private readonly string CHROMATIC_ABERRATION = $"{GraphicEffect.ChromaticAberration}{CLONE}";
        private readonly string VIGNETTE = $"{GraphicEffect.Vignette}{CLONE}";
        private readonly string BLOOM = $"{GraphicEffect.Bloom}{CLONE}";
        private readonly string COLOR_GRADING = $"{GraphicEffect.ColorGrading}{CLONE}";
        private const string CLONE = "(Clone)";
        
        [Header("Default Values")]
        [SerializeField] private GraphicDefaultValues androidGraphicDefaultValues;
        [SerializeField] private GraphicDefaultValues iosGraphicDefaultValues;
        [SerializeField] private GraphicDefaultValues pcGraphicDefaultValues;
        [SerializeField] private GraphicDefaultValues switchGraphicDefaultValues;
        [SerializeField] private GraphicDefaultValues xboxOneGraphicDefaultValues;
        [SerializeField] private GraphicDefaultValues ps4GraphicDefaultValues;
        
        [Header("Available Graphic Options")]
        [SerializeField] private PlatformGraphicOptions androidGraphicOptions;
        [SerializeField] private PlatformGraphicOptions iosGraphicOptions;
        [SerializeField] private PlatformGraphicOptions pcGraphicOptions;
        [SerializeField] private PlatformGraphicOptions switchGraphicOptions;
        [SerializeField] private PlatformGraphicOptions xboxOneGraphicOptions;
        [SerializeField] private PlatformGraphicOptions ps4GraphicOptions;
        private PlatformGraphicOptions currGraphicOptions;
        
        [Header("Graphic Options UI Components")]
        [SerializeField] private ToggleButton grainComponent;
        [SerializeField] private ToggleButton chromaticAberrationComponent;
        [SerializeField] private ToggleButton vignetteComponent;
        [SerializeField] private ToggleButton bloomComponent;
        [SerializeField] private ToggleButton colorGradingComponent;
        [SerializeField] private ToggleButton particleSystemComponent;
        
        /// <summary>
        /// Whether the level's camera had its PostProcessing component enabled when
        /// SetUpLevelGraphics ran; grain can only be switched on in levels where it started
        /// enabled.
        /// </summary>
        private bool grainCurrLevelGrainDefaultValue;

        private void Awake()
        {
            // Only the first manager keeps itself and its platform options across scene loads; a
            // copy placed in a later scene destroys its own GameObject.
            if (!instance)
            {
                instance = this;
                SetCurrPlatformGraphicOptions();
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void SetUpLevelGraphics()
        {
            // With nothing saved yet, the PC defaults are written and saved before the preferences
            // are read back below.
            if (!GamePrefManager.HasAnyGraphicSettingSaved())
            {
                SetCurrPlatformDefaultGraphicValues();
            }
            
            // Read before ToggleGrainEffect below changes the component's enabled flag, so it
            // records the level's own setting and not the applied preference.
            grainCurrLevelGrainDefaultValue = IsCurrentLevelGrainEnabled();
            ToggleChromaticAberration(GamePrefManager.GetChromaticAberrationEnabled());
            ToggleVignetteEffect(GamePrefManager.GetVignetteEffectEnabled());
            ToggleBloom(GamePrefManager.GetBloomEnabled());
            ToggleColorGrading(GamePrefManager.GetColorGradingEnabled());
            ToggleGrainEffect(GamePrefManager.GetGrainEffectEnabled());
            ToggleParticlesSystem(GamePrefManager.GetParticlesSystemEnabled());
        }

        /// <summary>
        /// Takes the PC default values on every device.
        /// </summary>
        private void SetCurrPlatformDefaultGraphicValues()
        {
            SetDefaultGraphicValues(pcGraphicDefaultValues);
        }

        private void SetCurrPlatformGraphicOptions()
        {
            // Availability checks read from the PC option list on every device.
            currGraphicOptions = pcGraphicOptions;
        }

        /// <summary>
        /// Writes all six default values into the preferences and persists them with a single
        /// SaveGame call.
        /// </summary>
        private void SetDefaultGraphicValues(GraphicDefaultValues values)
        {
            GamePrefManager.ToggleChromaticAberration(values.chromaticAberration);
            GamePrefManager.ToggleVignetteEffect(values.vignette);
            GamePrefManager.ToggleBloom(values.bloom);
            GamePrefManager.ToggleColorGrading(values.colorGradient);
            GamePrefManager.ToggleGrainEffect(values.grainEffect);
            GamePrefManager.ToggleParticlesSystem(values.particleSystem);

            GamePrefManager.SaveGame();
        }
        
        /// <summary>
        /// The requested value only takes effect when the platform allows the effect; the button is
        /// marked available or unavailable to match.
        /// </summary>
        public void ToggleChromaticAberration(bool value)
        {
            bool isVfxAvailable = IsEffectAvailableInCurrPlatform(GraphicEffect.ChromaticAberration);
            ToggleVolumeEffect(GraphicEffect.ChromaticAberration, isVfxAvailable && value);
            SetToggleButtonAvaiability(chromaticAberrationComponent, isVfxAvailable);
        }
        
        public void ToggleVignetteEffect(bool value)
        {
            bool isVfxAvailable = IsEffectAvailableInCurrPlatform(GraphicEffect.Vignette);
            ToggleVolumeEffect(GraphicEffect.Vignette, isVfxAvailable && value);
            SetToggleButtonAvaiability(vignetteComponent, isVfxAvailable);
        }

        public void ToggleBloom(bool value)
        {
            bool isVfxAvailable = IsEffectAvailableInCurrPlatform(GraphicEffect.Bloom);
            ToggleVolumeEffect(GraphicEffect.Bloom, isVfxAvailable && value);
            SetToggleButtonAvaiability(bloomComponent, isVfxAvailable);
        }
        
        public void ToggleColorGrading(bool value)
        {
            bool isVfxAvailable = IsEffectAvailableInCurrPlatform(GraphicEffect.ColorGrading);
            ToggleVolumeEffect(GraphicEffect.ColorGrading, isVfxAvailable && value);
            SetToggleButtonAvaiability(colorGradingComponent, isVfxAvailable);
        }

        public void ToggleGrainEffect(bool value)
        {
            PostProcessing grainComp = Camera.main.GetComponent<PostProcessing>();
            bool isGrainAvailable = IsEffectAvailableInCurrPlatform(GraphicEffect.Grain);
            if (grainComp != null)
            {
                // Turning grain on restores the level's starting state, and turning it off
                // disables it. Example: level default false, value true gives false. Without the
                // component, only the button availability changes.
                grainComp.enabled = isGrainAvailable && (value ? grainCurrLevelGrainDefaultValue : value);
            }

            SetToggleButtonAvaiability(grainComponent, isGrainAvailable);
        }
        
        public void ToggleParticlesSystem(bool value)
        {
            // Only particle systems on active GameObjects are found, so systems activated after
            // this call keep their own state.
            ParticleSystem[] particleSystems = FindObjectsOfType<ParticleSystem>();

            bool isVfxAvailable = IsEffectAvailableInCurrPlatform(GraphicEffect.ParticleSystem);
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                if (value && isVfxAvailable)
                {
                    // The true argument also plays or stops child systems; StopEmittingAndClear
                    // removes particles already alive instead of letting them finish.
                    particleSystem.Play(true);
                }
                else
                {
                    particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                }
            }
            
            SetToggleButtonAvaiability(particleSystemComponent, isVfxAvailable);
        }
        
        private void ToggleVolumeEffect(GraphicEffect effect, bool value)
        {
            // Only the first PostProcessVolume found is changed; without one, the call does
            // nothing.
            var postProcessVolume = FindObjectOfType<PostProcessVolume>();
            if (postProcessVolume == null)
            {
                return;
            }
            
            foreach (var ele in postProcessVolume.profile.settings)
            {               
                // Settings are matched by object name, which must be the enum name followed by
                // "(Clone)"; a setting with any other name is left as it is.
                if (ele.name.Equals($"{Enum.GetName(typeof(GraphicEffect), effect)}{CLONE}" ))
                {
                    ele.active = value;
                }
            }
        }

        private void SetToggleButtonAvaiability(ToggleButton button, bool value)
        {
            // Buttons left unassigned in the Inspector are skipped.
            if (!button) return;

            if (value)
            {
                button.SetAvailable();
            }
            else
            {
                button.SetUnavailable();
            }
        }

        private bool IsCurrentLevelGrainEnabled()
        {
            var postProcessComponent = Camera.main.GetComponent<PostProcessing>();
            return postProcessComponent != null && postProcessComponent.enabled;
        }
        
        public bool IsEffectAvailableInCurrPlatform(GraphicEffect effect)
        {
            // Uses the first option entry whose effect matches, so the current option list needs
            // an entry for every effect queried.
            return currGraphicOptions.options.Find((item) => item.effect.Equals(effect)).enabled;
        }
    }
}
