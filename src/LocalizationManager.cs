/*
 * Loads per-language key=value text files through Addressables, caches each parsed table by
 * SystemLanguage and answers text lookups for the current language from one persistent instance.
 * InitLanguage and LoadSavedLanguage read the saved language from GamePrefManager, which
 * ParseCurrentLanguage narrows to a registered entry or English, and load only that table.
 * PreloadLanguageAssets loads every registered table and only then sets the ready flag that
 * GetLocalizedValueAsync waits on. ChangeLanguage switches and saves the language and raises
 * onLanguageChange but loads nothing, so the new table must already be cached before lookups run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using VeldeFen.Debug;

public class LocalizationManager : MonoBehaviour
{
    /// <summary>
    /// One registered language: its ID plus Addressables references to its UI text file and
    /// subtitle files. GetLanguage reads languageFile, GetRadioSubtitle reads the episode fields
    /// and GetCutsceneSubtitleFile reads cinematicSub.
    /// </summary>
    [Serializable]
    public class Language
    {
        public SystemLanguage languageID;
        public AssetReference languageFile;
        public AssetReference episode1Sub;
        public AssetReference episode2Sub;
        public AssetReference cinematicSub;
    }

    [Serializable]
    public class LanguageExclude
    {
        public string platform;
        public List<SystemLanguage> languages;
    }

    public static LocalizationManager instance;

    /// <summary>
    /// Raised by ChangeLanguage after currentLanguage is set and saved; TextComponenetLocalization
    /// subscribes to it to reload its text.
    /// </summary>
    public event Action onLanguageChange;

    public SystemLanguage currentLanguage { get; private set; }

    /// <summary>
    /// Cache of parsed tables, mapping a language to its key-to-text table. Only the first instance
    /// creates it, in Start, and InitLanguage, PreloadLanguageAssets and LoadSavedLanguage fill it.
    /// </summary>
    private Dictionary<SystemLanguage, Dictionary<string, string>> allLocalizedLanguages;

    /// <summary>
    /// Set only at the end of PreloadLanguageAssets; until then GetLocalizedValueAsync keeps
    /// waiting.
    /// </summary>
    private bool isReady;

    [SerializeField] public List<Language> languageList;
    [SerializeField] public List<LanguageExclude> languagesExclude;

    private void Start()
    {
        // The first instance becomes the shared one and starts loading the saved language; any
        // later instance destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
            allLocalizedLanguages = new Dictionary<SystemLanguage, Dictionary<string, string>>();
            InitLanguage();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public void InitLanguage()
    {
        RemoveLocalization();
        currentLanguage = ParseCurrentLanguage(GamePrefManager.GetCurrentLanguage());
        // The load is not awaited, so the table enters the cache only when the callback runs; a
        // synchronous lookup made before that finds no entry for currentLanguage.
        StartCoroutine(GetLanguage(currentLanguage, textAsset =>
        {
            allLocalizedLanguages[currentLanguage] = LoadLocalizedText(textAsset);
        }));
    }

    private void RemoveJapaneseLocalizationFromPC()
    {
        if(!Utils.IsDemoBuild())
        {
            var single = languageList.Where(x => x.languageID == SystemLanguage.Japanese).First();
            languageList.Remove(single);
        }
    }

    private void RemoveLocalization()
    {
        var removablesLocalizations = new List<SystemLanguage>();

        foreach (var language in removablesLocalizations)
        {
            var single = languageList.Where(x => x.languageID == language).First();
            languageList.Remove(single);
        }
    }

    /// <summary>
    /// Parses lines of the form key=value, so the line 'MENU = Play' gives key 'MENU' and value
    /// 'Play'. A line with no '=' or with more than one, such as 'a=b=c', is dropped, and a
    /// repeated key is ignored so the first wins. Trimming also strips the trailing carriage return
    /// of CRLF files, and a null asset yields an empty table.
    /// </summary>
    private Dictionary<string, string> LoadLocalizedText(TextAsset languageTextAsset)
    {
        Dictionary<string, string> _localizedTexts = new Dictionary<string, string>();
        Log.D("[Localization Manager] LoadLocalizedText Loading Text Asset! => " + languageTextAsset?.name);
        if (languageTextAsset != null)
        {
            string[] dataLines = languageTextAsset.ToString().Split('\n');

            foreach (string dataLine in dataLines)
            {
                string[] data = dataLine.Split('=');
                if (data.Length == 2)
                {
                    // Turns the two characters backslash and r, as written in the file, into a
                    // real line break inside the value.
                    data[1] = data[1].Replace("\\r", "\n");
                    if (!_localizedTexts.ContainsKey(data[0].Trim()))
                    {
                        _localizedTexts.Add(data[0].Trim(), data[1].Trim());
                    }
                }
            }
        }
        return _localizedTexts;
    }

    /// <summary>
    /// Loads every registered language in list order, one at a time, into the shared instance's
    /// cache; instance must already be set by Start.
    /// </summary>
    public static IEnumerator PreloadLanguageAssets()
    {
        for (int i = 0; i < instance.languageList.Count; i++)
        {
            SystemLanguage lang = instance.languageList[i].languageID;
            bool finished = false;
            Log.D($"[Localization Manager] PreloadLanguageAssets Start to Preload language{lang}");
            // Yielding the nested enumerator runs GetLanguage to completion inside this coroutine.
            // GetLanguage invokes its callback on both success and failure, so finished is always
            // set and the WaitUntil cannot stall.
            yield return instance.GetLanguage(lang, (textAsset) =>
            {
                instance.allLocalizedLanguages[lang] = instance.LoadLocalizedText(textAsset);
                finished = true;
            });
            yield return new WaitUntil(() => finished);
            Log.D($"[Localization Manager] PreloadLanguageAssets Preload language {lang}");
        }
        
        instance.isReady = true;
        yield return null;
    }

    public IEnumerator GetLocalizedValueAsync(string key, Action<string> callback)
    {
        // Waits frame by frame for PreloadLanguageAssets to finish; nothing else sets isReady, so
        // callers wait forever if the preload never runs.
        while (!isReady)
            yield return null;

        string returnKey = TryGetLocalizedByPlatform(key);

        if (key == null)
        {
            Log.E("[Belbelia] Localized Key is null");
            Debug.Break();
        }

        callback?.Invoke(returnKey);
        yield break;
    }

    public string GetLocalizedValue(string key)
    {
        string returnKey = TryGetLocalizedByPlatform(key);
        if (key == null)
        {
            Log.E("[Belbelia] Localized Key is null");
            Debug.Break();
        }
        return returnKey;
    }

    public string GetConsoleLocalizedValue(string key)
    {
        string returnKey = TryGetLocalizedByPlatform(key);
        if (key == null)
        {
            Log.E("[Belbelia] Localized Key is null");
            Debug.Break();
        }
        return returnKey;
    }


    /// <summary>
    /// Looks the key up in the current language's table and returns the key itself when there is no
    /// entry, so missing text shows its key. A null key returns null. The dictionary indexer throws
    /// KeyNotFoundException if the table for currentLanguage has not been loaded yet.
    /// </summary>
    public string TryGetLocalizedByPlatform(string key)
    {
        if (key == null)
            return key;
        var platformKey = key;
        var language = allLocalizedLanguages[currentLanguage];
        if (language.ContainsKey(platformKey))
        {
            return language[platformKey];
        }
        else if (language.ContainsKey(key))
        {
            return language[key];
        }
        return key;
    }

    public bool GetIsReady()
    {
        return isReady;
    }

    /// <summary>
    /// Re-reads the saved language and loads its table only if it is not already cached; callers
    /// can yield on this method to wait for the load.
    /// </summary>
    public IEnumerator LoadSavedLanguage()
    {
        currentLanguage = ParseCurrentLanguage(GamePrefManager.GetCurrentLanguage());
        if (allLocalizedLanguages.ContainsKey(currentLanguage))
            yield break;
        yield return StartCoroutine(GetLanguage(currentLanguage, textAsset =>
        {
            Log.D("[belbelia localization] Changing language, loading the saved language!! ");
            allLocalizedLanguages[currentLanguage] = LoadLocalizedText(textAsset);
        }));
    }

    /// <summary>
    /// Switches the language and optionally saves it, but loads no table. Listeners of
    /// onLanguageChange therefore rely on newLanguage already being cached, for example by
    /// PreloadLanguageAssets.
    /// </summary>
    public void ChangeLanguage(SystemLanguage newLanguage,bool save = true)
    {
        Log.D($"[Localization Manager] Changing Language to {newLanguage} save = {save} ");

        currentLanguage = newLanguage;

        if (save)
        {
            GamePrefManager.SetCurrentLanguage(currentLanguage.ToString());
        }
        onLanguageChange?.Invoke();
    }

    /// <summary>
    /// Any parse exception, or a language with no entry in languageList, yields English; a saved
    /// 'German' with no German entry logs a warning and returns English.
    /// </summary>
    private SystemLanguage ParseCurrentLanguage(string lang)
    {
        SystemLanguage systemLang = SystemLanguage.English;
        try
        {
            systemLang = Utils.ParseEnum<SystemLanguage>(lang);

            var containsLang = languageList.Find(x => x.languageID == systemLang);

            if (containsLang == null)
            {
                Log.W("<color=red>The language " + systemLang.ToString() + " isn't registered, changing to fallback [English] </color>");
                systemLang = SystemLanguage.English;
            }
        }
        catch (Exception)
        {
            systemLang = SystemLanguage.English;
        }

        return systemLang;
    }

    /// <summary>
    /// Falls back to the first list entry when lang is not registered, while the caller still
    /// stores the result under lang. The handle is released right after the callback returns, so
    /// callbacks must read the asset before returning, as LoadLocalizedText does.
    /// </summary>
    private IEnumerator GetLanguage(SystemLanguage lang, Action<TextAsset> callback)
    {
        var language = languageList.Find(p => p.languageID == lang);

        if (language == null)
        {
            language = languageList[0];
        }

        var handle = Addressables.LoadAssetAsync<TextAsset>(language.languageFile);
        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
            callback?.Invoke(handle.Result);
        else
        {
            Log.D("Language file not found.");
            callback?.Invoke(null);
        }
        Addressables.Release(handle);
    }

    public IEnumerator GetCutsceneSubtitleFile(Action<TextAsset> callback)
    {
        // Expects currentLanguage to have an entry in languageList; otherwise Find returns null
        // and reading cinematicSub throws. Unlike GetLanguage, this method does not invoke the
        // callback when the load fails.
        var language = languageList.Find(p => p.languageID == currentLanguage);
        var handle = Addressables.LoadAssetAsync<TextAsset>(language.cinematicSub);

        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
            callback?.Invoke(handle.Result);
        else
            Log.D("Cutscene Subtitle file not found.");
        Addressables.Release(handle);
    }


    public IEnumerator GetRadioSubtitle(int episode, Action<TextAsset> callback)
    {

        Log.D("GetRadioSubtitle");

        var language = languageList.Find(p => p.languageID == currentLanguage);

        
        // Episode 2 selects episode2Sub; every other value, such as 1 or 3, selects episode1Sub.
        var subtitleFile = episode == 2 ? language.episode2Sub : language.episode1Sub;

        var handle = Addressables.LoadAssetAsync<TextAsset>(subtitleFile);

        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
            callback?.Invoke(handle.Result);
        else
            Log.D("Radio Subtitle file not found.");
        Addressables.Release(handle);
    }
    
    public void ForceSystemLanguage()
    {
    }
}
