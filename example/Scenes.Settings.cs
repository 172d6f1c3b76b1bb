/*
 * Builds the settings panel's options and graphics pages, the profile panel's high score and
 * credits pages, the radio's event lengths, and each level's signal flag and post-processing
 * volume. Ui, Scale and Toggle each create an inactive RectTransform object under a parent, set
 * the given fields by name, let Wire fill the remaining references, then activate it. AddSettings
 * appends its pages to the panel's settingsElements after the language page that BuildCanvas adds.
 * SizePages then makes the scroll and each page PageSize, and the indicator gets one tab text and
 * one mark image per page, in page order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbelia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// BuildCanvas calls this after adding LanguageSettings to settingsElements, so options
        /// becomes page 1 and graphics page 2. AddMenuControls, which runs later in BuildCanvas,
        /// reads the pages by those positions.
        /// </summary>
        static partial void AddSettings(SettingsPanel settings)
        {
            // This is the panel's own list, so the Adds below change what the panel holds.
            var elements = (List<ScrollListElement>)Get(settings, "settingsElements");
            ((Button)Get(settings, "exitButt")).onClick.AddListener(settings.Close);
            // The sliders and the radio are first built under the panel, because options doesn't
            // exist yet. They are moved under options once it is built.
            var page = settings.transform;
            var sound = Scale<ScaleButtonSound>("SoundVolume", page);
            var radioVolume = Scale<ScaleButtonSound>("RadioVolume", page);
            var sensitivity = Scale<ScaleButtonSensitivity>("Sensitivity", page);
            var sensitivitySlider = (Slider)Get(sensitivity, "slider");
            // The sensitivity slider runs from 1 to 10. The two sound sliders keep their defaults.
            sensitivitySlider.minValue = 1f;
            sensitivitySlider.maxValue = 10f;
            var radio = Ui<RadioButton>("Radio", page);
            // The radio gets a Button so that a click or Submit calls SwitchState.
            radio.gameObject.AddComponent<Button>().onClick.AddListener(radio.SwitchState);
            // Null while the toggles are built. Their closures read it only when clicked, by which
            // time it holds the OptionsSettings assigned below.
            OptionsSettings options = null;
            // The factory ignores the toggle it gets and returns a closure over options, not a
            // method group, because options is still null here.
            var inverted = Toggle<ToggleButton>("InvertedControls", page, _ => () => options.SwitchInvertedControls());
            var windowsMode = Toggle<ToggleButton>("WindowsMode", page, _ => () => options.SwitchWindowsMode());
            Set(settings, "windowsModeButton", windowsMode.GetComponent<Button>());
            // Ui sets these fields before Wire runs, and Wire fills only empty references, so
            // options keeps these objects instead of getting new ones. The page starts focused on
            // the sound slider.
            options = Ui<OptionsSettings>("Options", page, "firstToFocus", ((Slider)Get(sound, "slider")).gameObject, "soundScale", sound, "radioScale", radioVolume, "radioButton", radio,
                "sensitivityScale", sensitivity, "invertedControlsButton", inverted, "windowsModeButton", windowsMode);
            var grid = ((GridLayoutGroup)Get(settings, "optionsGridLayout")).transform;
            // The grid of toggles moves under options. Passing false keeps its local position
            // rather than its world position.
            grid.SetParent(options.transform, false);
            foreach (Component part in new Component[] { sound, radioVolume, radio, sensitivity })
                part.transform.SetParent(options.transform, false);
            // Both toggles already held by options go into the grid row, next to Subtitles and
            // ResetProgress.
            inverted.transform.SetParent(grid, false);
            windowsMode.transform.SetParent(grid, false);
            // Subtitles sits in the row but in no field of options.
            Toggle<ButtonForSubtitles>("Subtitles", grid, b => b.SwitchSubtitles);
            var gui = settings.GetComponentInParent<InGameGui>();
            var resetPanel = (ResetPanel)Get(gui, "resetPanel");
            // This factory also ignores its toggle and hands the reset panel's own
            // EnableTutorialButton to onClick. The toggle is stored in the panel's
            // enableTutorialButton field.
            Set(resetPanel, "enableTutorialButton", Toggle<ToggleButton>("EnableTutorial", resetPanel.transform, _ => resetPanel.EnableTutorialButton));
            // The names Confirm and Back are the ones AddMenuControls looks up with Find.
            Ui<Button>("Confirm", resetPanel.transform).onClick.AddListener(resetPanel.ResetProgress);
            Ui<Button>("Back", resetPanel.transform).onClick.AddListener(resetPanel.Close);
            // This button in the options row only opens the reset panel. The reset itself waits
            // for Confirm.
            Ui<Button>("ResetProgress", grid).onClick.AddListener(resetPanel.ShowResetPanel);
            elements.Add(options);

            var graphics = Ui<SettingsHorizontalScrollElement>("Graphics", page);
            graphics.firstToFocus = Toggle<ButtonForGrainEffect>("Grain", graphics.transform, b => b.ToggleGrainEffect).gameObject;
            Toggle<ButtonForChromaticAberration>("ChromaticAberration", graphics.transform, b => b.ToggleChromaticAberration);
            Toggle<ButtonForVignetteEffect>("Vignette", graphics.transform, b => b.ToggleVignetteEffect);
            Toggle<ButtonForBloom>("Bloom", graphics.transform, b => b.ToggleBloom);
            Toggle<ButtonForColorGrading>("ColorGrading", graphics.transform, b => b.ToggleColorGrading);
            Toggle<ButtonForParticlesSystem>("ParticlesSystem", graphics.transform, b => b.ToggleParticlesSystem);
            elements.Add(graphics);
            SizePages((SettingsHorizontalScroll)Get(settings, "horizontalScroll"), elements);
            // Set only when a GraphicSettingsManager was built or wired since sceneObjects was
            // last cleared. In the first scene its root is built before the canvas. The menu scene
            // builds no such root, so the block is skipped unless Wire made one.
            if (sceneObjects.TryGetValue(typeof(GraphicSettingsManager), out var manager))
            {
                Set(manager, "pcGraphicDefaultValues", new GraphicDefaultValues { chromaticAberration = true, vignette = true, bloom = true, colorGradient = true, grainEffect = true, particleSystem = true });
                // Gives one option per GraphicEffect value, each enabled, so every effect is
                // offered.
                Set(manager, "pcGraphicOptions", new PlatformGraphicOptions { options = Enum.GetValues(typeof(GraphicEffect)).Cast<GraphicEffect>().Select(e => new GraphicOption { effect = e, enabled = true }).ToList() });
            }

            // The indicator lays its content out in a row.
            var indicator = (SettingsScrollIndicator)Get(settings, "indicator");
            ((RectTransform)Get(indicator, "content")).gameObject.AddComponent<HorizontalLayoutGroup>();
            // For example, pages named LanguageSettings, Options and Graphics give
            // LanguageSettingsTab, OptionsTab and GraphicsTab. Each page adds one Text to
            // optionsList and one Image to indicatorList, so the lists stay in step with elements.
            foreach (var element in elements)
            {
                ((List<Text>)Get(indicator, "optionsList")).Add(Ui<Text>(element.name + "Tab", indicator.transform));
                ((List<Image>)Get(indicator, "indicatorList")).Add(Ui<Image>(element.name + "Mark", indicator.transform));
            }
        }

        static partial void AddProfile(ProfilePanel profile)
        {
            ((Button)Get(profile, "exitButt")).onClick.AddListener(profile.Close);
            // These fields now point at new children built here, not at the objects Wire made for
            // them.
            Set(profile, "horizontalScroll", Ui<SettingsHorizontalScroll>("HorizontalScroll", profile.transform));
            Set(profile, "uiPanelNavigation", Ui<UIPanelNavigation>("Navigation", profile.transform));
            var elements = (List<ScrollListElement>)Get(profile, "settingsElements");
            // The scores page gets its own vertical scroll. Its row prefab is a page wide and 80
            // tall.
            var scores = Ui<SettingsHighScore>("HighScore", profile.transform, "verticalScroll", Ui<VerticalScroll>("Scores", profile.transform), "hasVecticalList", true);
            ((ScrollListElement)Get(scores, "prefab")).SetSize(new Vector2(PageSize.x, 80f));
            elements.Add(scores);
            var credits = Ui<Text>("CreditsText", profile.transform);
            // The credits text becomes a single list element, a page wide and 2400 tall.
            credits.gameObject.AddComponent<ScrollListElement>().SetSize(new Vector2(PageSize.x, 2400f));
            // Two buffer elements, each 400 tall.
            var buffer = new List<CreditsVecticalListelement> { Ui<CreditsVecticalListelement>("Buffer", profile.transform), Ui<CreditsVecticalListelement>("Buffer", profile.transform) };
            buffer.ForEach(b => b.SetSize(new Vector2(PageSize.x, 400f)));
            elements.Add(Ui<SettingsCreditsMenu>("Credits", profile.transform, "scrollText", credits, "bufferElementList", buffer, "verticalScroll", Ui<VerticalScroll>("CreditsScroll", profile.transform), "hasVecticalList", true));
            SizePages((SettingsHorizontalScroll)Get(profile, "horizontalScroll"), elements);
            // Both profile pages had verticalScroll set by Ui, so Get finds a scroll on each. Each
            // scroll's RectTransform is made one page in size.
            foreach (var page in elements)
                ((RectTransform)Get(Get(page, "verticalScroll"), "rectTransform")).sizeDelta = PageSize;
        }

        // A page of the settings and of the profile, as the scene sizes it.
        private static readonly Vector2 PageSize = new Vector2(1200f, 800f);

        // A panel's horizontal scroll and each of its pages one page wide.
        private static void SizePages(SettingsHorizontalScroll scroll, List<ScrollListElement> pages)
        {
            ((RectTransform)Get(scroll, "rectTransform")).sizeDelta = PageSize;
            // The pages are resized one at a time through their own SetSize.
            pages.ForEach(page => page.SetSize(PageSize));
        }

        // The radio's episodes, each as long as its bank gives it, so that one passes to the next.
        static partial void SetUpRadio(Radio radio)
        {
            // BuildRadio calls this right after building the Radio and before Engine.Activate. The
            // two events thus have lengths before the radio can start.
            FMOD.Studio.EventDescription.Lengths["event:/Radio/RNFM 1"] = 20000;
            FMOD.Studio.EventDescription.Lengths["event:/Radio/RNFM 2"] = 20000;
        }

        // The levels where the radio loses its signal.
        private static readonly string[] LevelsWithoutSignal = { "Hole01" };

        // A level's radio signal and its post-processing volume.
        static partial void AddToLevel(Transform level)
        {
            // Compares against the active scene's name. For example, "Hole01" sets
            // radioInterfirence to true and any other level sets it to false.
            Set(level.GetComponent<SceneController>(), "radioInterfirence", LevelsWithoutSignal.Contains(SceneManager.GetActiveScene().name));
            // Each level gets a new profile with four effect settings. It is shared through
            // sharedProfile, not copied per volume.
            var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.AddSettings<ChromaticAberration>();
            profile.AddSettings<Vignette>();
            profile.AddSettings<Bloom>();
            profile.AddSettings<ColorGrading>();
            // Build activates the volume at once, under the level, which is still inactive until
            // Engine.Activate.
            Build<PostProcessVolume>("PostProcessVolume", v => v.sharedProfile = profile, level);
        }

        // A UI object: a RectTransform, the fields given, the rest wired as the scene file holds them.
        private static T Ui<T>(string name, Transform parent, params object[] fields) where T : Component
        {
            // Unlike Build, the RectTransform is added before the parent is set. The object stays
            // inactive until its fields are in place.
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            var component = go.AddComponent<T>();
            // Fields come as name/value pairs. For example, ("sensitivityScale", sensitivity,
            // "hasVecticalList", true) makes two Set calls.
            for (int i = 0; i < fields.Length; i += 2)
                Set(component, (string)fields[i], fields[i + 1]);
            // Wire runs after the given fields are set, so it fills only the references still
            // empty.
            Wire(component, 0);
            // Activation comes last, so the component first runs with every reference set.
            go.SetActive(true);
            return component;
        }

        // A slider setting whose slider calls SetPos, as its onValueChanged holds it.
        private static T Scale<T>(string name, Transform parent) where T : Component
        {
            var scale = Ui<T>(name, parent);
            // Only ScaleButtonSound sliders call SetPos. The sensitivity slider gets no listener
            // here.
            if (scale is ScaleButtonSound sound)
                ((Slider)Get(scale, "slider")).onValueChanged.AddListener(sound.SetPos);
            return scale;
        }

        // A toggle with its button's onClick.
        private static T Toggle<T>(string name, Transform parent, Func<T, UnityAction> onClick) where T : ToggleButton
        {
            var toggle = Ui<T>(name, parent);
            // The factory receives the toggle itself, so a lambda such as b => b.SwitchSubtitles
            // can bind the toggle's own method to the new Button.
            toggle.gameObject.AddComponent<Button>().onClick.AddListener(onClick(toggle));
            return toggle;
        }
    }
}
