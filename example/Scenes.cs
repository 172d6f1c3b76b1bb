using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Belbelia;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using VeldeFen.GolfClubWasteland.SceneSwitching;

namespace Example
{
    // The host's part of the Unity player: builds each scene's objects in code, as a scene file would.
    public static unsafe partial class Scenes
    {
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
        private static readonly Dictionary<Type, Component> sceneObjects = new Dictionary<Type, Component>();

        public static readonly SystemLanguage[] Languages = { SystemLanguage.English, SystemLanguage.German, SystemLanguage.French };

        // Starts the game as a new run of the player: an empty engine, the game's static state as at load, a mouse, then the first scene.
        public static void StartGame()
        {
            Engine.Reset();
            foreach (var type in GameAssembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                if (type.TypeInitializer != null)
                    ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
            }
            InputSystem.AddDevice<Mouse>();
            BuildFirstScene();
        }

        // The first scene: the managers that live through the whole game, and the canvas with the game's menus.
        public static void BuildFirstScene()
        {
            sceneObjects.Clear();
            SceneManager.AddBuilder("Menu", BuildMenu);
            var steamPlatform = new GameObject("SteamPlatform");
            steamPlatform.AddComponent<SteamPlatform>();
            MakeAsset(steamPlatform, true);
            Addressables.Register("SteamPlatform", steamPlatform);

            var roots = new List<GameObject>();
            T Root<T>(Action<T> setUp = null) where T : Component
            {
                var component = Build<T>(typeof(T).Name, setUp, null, false);
                roots.Add(component.gameObject);
                return component;
            }

            Root<Belbelia.PlayerPrefs>();
            Root<GameManager>(gm =>
            {
                Set(gm, "levelsData", LoadAsset<LevelsData>("LevelsData"));
                Set(gm, "levelsDataDemo", LoadAsset<LevelsData>("LevelsDataDemo"));
            });
            Root<LocalizationManager>(lm => lm.languageList = Languages.Select(l => new LocalizationManager.Language
            {
                languageID = l,
                languageFile = new AssetReference("Languages/" + l),
                episode1Sub = new AssetReference("Subtitles/" + l + "Episode1"),
                episode2Sub = new AssetReference("Subtitles/" + l + "Episode2"),
                cinematicSub = new AssetReference("Subtitles/" + l + "Cinematic"),
            }).ToList());
            Root<SoundManager>();
            Root<CloudSyncManager>();
            Root<AchievementManager>();
            Root<GraphicSettingsManager>();
            Root<PlatformInputManager>();
            Root<PlayerInput>();
            var canvas = Root<DontDestroyCanvas>();
            var gui = Build<InGameGui>("InGameGui", g => Set(g, "menuColors", new[] { new Color(0.9f, 0.85f, 0.7f), new Color(0.3f, 0.3f, 0.35f), new Color(0.5f, 0.6f, 0.7f), new Color(0.8f, 0.8f, 0.8f) }), canvas.transform);
            var settings = (SettingsPanel)Get(gui, "settingsPanel");
            ((List<ScrollListElement>)Get(settings, "settingsElements")).Add(Build<LanguageSettings>("LanguageSettings", null, settings.transform));
            Localized("Title", "settingsLabel", settings.transform);
            AddSettings(settings);
            AddProfile((ProfilePanel)Get(gui, "profilePanel"));
            foreach (var hidden in new[] { "storySplashScreen", "chooseGameModePanel", "levelEndScreen", "guide", "fullScreenScroll", "wikiPanel", "exitPanel", "resetPanel",
                         "confdConfirmationMenuSkipSwitch", "confirmationMenuSkipSwitch", "artbookPanel", "settingsPanel", "profilePanel", "endGameCredits" })
                ((Component)Get(gui, hidden)).gameObject.SetActive(false);
            Root<PreLoadScene>();
            foreach (var root in roots)
                root.SetActive(true);
        }

        // The menu scene: the title with its intro, "press any key", and the main menu.
        public static void BuildMenu()
        {
            var menu = Build<MainMenu>("MainMenu", null, null, false);
            var selectMode = (SelectMode)Get(menu, "selectMode");
            var intro = (IntroAnimation)Get(selectMode, "introAnim");
            intro.animator = intro.gameObject.AddComponent<Animator>();
            intro.animator.AddClip("PlayIntro", 20f, "AnimFinished");
            intro.animator.AddClip("PressAnyKey", 1f, "AnimFinished");
            ((Component)Get(selectMode, "pressAnyKeyToContinueScreen")).gameObject.SetActive(false);
            menu.gameObject.SetActive(true);
        }

        // The other elements of the settings panel and the profile panel (Scenes.Settings.cs).
        static partial void AddSettings(SettingsPanel settings);

        static partial void AddProfile(ProfilePanel profile);

        // A text whose key TextComponenetLocalization shows in the current language.
        public static Text Localized(string name, string key, Transform parent)
        {
            var holder = new GameObject(name + "Holder");
            holder.transform.SetParent(parent, false);
            return Build<TextComponenetLocalization>(name, t => Set(t, "key", key), holder.transform).gameObject.AddComponent<Text>();
        }

        public static T LoadAsset<T>(string address) => Addressables.LoadAssetAsync<T>(address).Result;

        // Makes an object of the scene with its serialized references filled, as the scene file holds them, then activates it.
        public static T Build<T>(string name, Action<T> setUp = null, Transform parent = null, bool activate = true) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
                go.transform.SetParent(parent, false);
            var component = go.AddComponent<T>();
            Wire(component, 0);
            setUp?.Invoke(component);
            if (activate)
                go.SetActive(true);
            return component;
        }

        // A prefab: an object outside the scene that Instantiate copies.
        private static void MakeAsset(GameObject go, bool active)
        {
            if (go == null)
                return;
            go.SetActive(false);
            go.transform.SetParent(null, false);
            typeof(GameObject).GetField("isAsset", Fields).SetValue(go, true);
            go.SetActive(active);
        }

        // Gives every empty serialized reference of a component an object of its own (or the scene's one of a game class), as a scene file does.
        private static void Wire(object target, int depth)
        {
            if (target is Component component && target.GetType().Assembly == GameAssembly)
                sceneObjects.TryAdd(target.GetType(), component);
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Fields))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || field.FieldType.IsPrimitive || field.FieldType.IsEnum)
                        continue;
                    var value = field.GetValue(target);
                    var fieldType = field.FieldType;
                    if (fieldType == typeof(string))
                        value ??= "";
                    else if (fieldType.IsArray)
                        value ??= Array.CreateInstance(fieldType.GetElementType(), 0);
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                        value ??= Activator.CreateInstance(fieldType);
                    else if (value == null && depth < 8 && target is Component owner)
                    {
                        value = Make(fieldType, field.Name, owner.transform, depth);
                        if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                            MakeAsset((value as Component)?.gameObject ?? value as GameObject, false);
                    }
                    else if (value == null && fieldType.IsDefined(typeof(SerializableAttribute)) && !fieldType.IsAbstract && fieldType.GetConstructor(Type.EmptyTypes) != null)
                        value = Activator.CreateInstance(fieldType);
                    if (value != null && !fieldType.IsValueType && value.GetType().IsDefined(typeof(SerializableAttribute)) && !(value is IEnumerable) && !(value is UnityEngine.Object) && depth < 8)
                        Wire(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        private static object Make(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                return go;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                return go.AddComponent<RectTransform>();
            }
            if (type.IsAbstract && type.IsSubclassOf(typeof(Component)))
                type = GameAssembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(type) && !t.IsAbstract) ?? type;
            if (type.IsSubclassOf(typeof(Component)) && !type.IsAbstract)
            {
                if (type.Assembly == GameAssembly && sceneObjects.TryGetValue(type, out var existing))
                    return existing;
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                go.AddComponent<RectTransform>();
                var component = go.AddComponent(type);
                Wire(component, depth + 1);
                return component;
            }
            if (type.IsDefined(typeof(SerializableAttribute)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }

        public static object Get(object target, string field) => FindField(target, field).GetValue(target);

        // Sets a serialized field, as the inspector does.
        public static void Set(object target, string field, object value) => FindField(target, field).SetValue(target, value);

        private static FieldInfo FindField(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields);
                if (info != null)
                    return info;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
