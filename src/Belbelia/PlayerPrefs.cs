/*
 * Stores preferences as string key-value pairs in a static dictionary. The dictionary is loaded
 * from savegame.sv under the persistent data path when the first instance wakes, and is written
 * back as JSON only when Save is called. The typed getters and setters convert numbers to and from
 * text; floats use the invariant culture, so the stored text does not depend on the device's
 * locale. On reading, the file may be either plain JSON text or a binary record that wraps the
 * JSON string. Except for the getters, the static members need the first Awake to have run,
 * because they use the dictionary and Save also uses the instance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using VeldeFen.Debug;

namespace Belbelia
{
    public class PlayerPrefs : MonoBehaviour
    {
        private static readonly string fileName = "/savegame.sv";

        private static PlayerPrefs instance;
        /// <summary>
        /// Every value is held as text; null until Init runs.
        /// </summary>
        private static Dictionary<string, string> storableItems;

        private void Awake()
        {
            Log.D("[Belbelia] PlayerPrefs Awake");
            // A second copy from a later scene is removed immediately, so the file is loaded only
            // once per run.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
                Init();
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        private void Init()
        {
            Log.D("[Belbelia] PlayerPrefs Init");
            storableItems = new Dictionary<string, string>();
            LoadFile();
        }

        public static void Save()
        {
            Log.D("[Belbelia] PlayerPrefs Save");
            // Entries are copied into a serializable list because JsonUtility cannot serialize a
            // Dictionary directly.
            var list = new ListOfItemsToSave();
            foreach (var key in storableItems.Keys)
            {
                list.Add(new PlayerPrefsItemModel(key, storableItems[key]));
            }

            var json = JsonUtility.ToJson(list);
            // Rewrites the whole file as plain JSON text; because it starts with "{",
            // LoadJsonString later reads it through the text branch.
            instance.SaveJsonString(json);
        }

        private void LoadFile()
        {
            var json = LoadJsonString();
            // A missing file, an empty file or a binary record of the wrong type leaves the
            // dictionary empty, so every getter returns its default.
            if (string.IsNullOrEmpty(json))
                return;

            var save_obj = JsonUtility.FromJson<ListOfItemsToSave>(json);
            storableItems.Clear();
            foreach (var item in save_obj.GetItems())
            {
                // Add throws if the saved list repeats a key, so the keys in the file must be
                // unique.
                storableItems.Add(item.key, item.value);
            }
        }

        private string LoadJsonString()
        {
            Log.D("[Belbelia] PlayerPrefs LoadFile");
            var path = GetSaveFilePath() + fileName;

            Log.D("[Belbelia] savefile path is $" + path);

            if (File.Exists(path))
            {
                using (var file = File.Open(path, FileMode.Open))
                using (var reader = new BinaryReader(file, Encoding.UTF8))
                {
                    // Binary record layout: 17-byte header, then a string record (type 6, id, length-prefixed text)
                    if (file.Length >= 23 && reader.ReadByte() == 0)
                    {
                        // 23 bytes is the smallest such record: 17 header bytes, 1 type byte, a
                        // 4-byte id and at least 1 byte of string length prefix.
                        file.Seek(17, SeekOrigin.Begin);
                        if (reader.ReadByte() != 6)
                            return null;
                        reader.ReadInt32();
                        // ReadString expects a 7-bit encoded length prefix followed by UTF-8 text.
                        return reader.ReadString();
                    }
                }

                // A file that does not start with a zero byte, or is shorter than 23 bytes, is
                // read again as plain text once the stream is closed.
                return File.ReadAllText(path);
            }

            return null;
        }

        private void SaveJsonString(string json)
        {
            // Overwrites any existing file at the same path.
            File.WriteAllText(GetSaveFilePath() + fileName, json);
        }

        private static string GetSaveFilePath()
        {
            Log.D("[Belbelia] PlayerPrefs GetSaveFilePath");
            var path = "";
            path = Application.persistentDataPath;

            Log.D("[Belbelia] PersistentDataPath is $" + path);

            return path;
        }

        public static void DeleteAll()
        {
            Log.D("[Belbelia] PlayerPrefs DeleteAll");
            // Deletions only change memory; the file keeps the old values until Save is called.
            storableItems.Clear();
        }

        public static void DeleteKey(string key)
        {
            Log.D("[Belbelia] PlayerPrefs DeleteKey key: " + key);
            storableItems.Remove(key);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            Log.D($"[Belbelia] PlayerPrefs Getfloat key: {key} defaultValue:{defaultValue}");
            string value;
            if (TryGetValue(key, out value))
            {
                Log.D("[Belbelia] [PlayerPrefs] Getfloat Stored value: " + value);
                // Unlike GetInt, a stored value that is not a number makes float.Parse throw
                // instead of returning the default.
                return float.Parse(value, CultureInfo.InvariantCulture);
            }

            Log.D($"[Belbelia] [PlayerPrefs] Getfloat DefaultValue: {defaultValue}");
            return defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            Log.D($"[Belbelia] PlayerPrefs GetInt key: {key} defaultValue:{defaultValue}");
            string value;
            if (TryGetValue(key, out value))
            {
                int save;
                // A stored value such as "abc" or "1.5" fails to parse and yields defaultValue.
                if (int.TryParse(value, out save))
                    return save;

                return defaultValue;
            }

            return defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            Log.D("[Belbelia] PlayerPrefs GetString key: " + key + " defaultValue:" + defaultValue);
            string value;
            if (TryGetValue(key, out value))
                return value;

            return defaultValue;
        }

        public static bool HasKey(string key)
        {
            Log.D("[Belbelia] PlayerPrefs HasKey key: " + key);
            return storableItems.ContainsKey(key);
        }

        public static void SetFloat(string key, float value)
        {
            Log.D($"[Belbelia] PlayerPrefs SetFloat key: {key} value {value}");
            AddOrUpdateValue(key, value.ToString(CultureInfo.InvariantCulture), value.GetType());
        }

        public static void SetInt(string key, int value)
        {
            Log.D($"[Belbelia] PlayerPrefs SetInt key: {key} value {value}");
            AddOrUpdateValue(key, value.ToString(), value.GetType());
        }

        public static void SetString(string key, string value)
        {
            Log.D("[Belbelia] PlayerPrefs SetString key: " + key + " value " + value);
            AddOrUpdateValue(key, value.ToString(), value.GetType());
        }

        private static bool TryGetValue(string key, out string value)
        {
            value = null;
            // The null check lets the getters return their defaults before the first Awake has
            // loaded anything.
            if (storableItems != null && storableItems.TryGetValue(key, out value))
            {
                Log.D("Get Storable Item " + key);
                Log.D("Get Storable Item " + value);
                return true;
            }

            return false;
        }

        private static void AddOrUpdateValue(string key, string value, System.Type type)
        {
            Log.D("[Belbelia] PlayerPrefs AddOrUpdateValue key: " + key + " value " + value);
            // An existing key is overwritten, so setting the same key twice keeps only the last
            // value.
            if (storableItems.ContainsKey(key))
            {
                Log.D("Alredy contais " + key + " new value " + value);
                storableItems[key] = value;
            }
            else
            {
                Log.D("New key " + key + " new value " + value);
                storableItems.Add(key, value);
            }
        }
    }

    /// <summary>
    /// Serializable with public fields so JsonUtility can write and read each pair.
    /// </summary>
    [System.Serializable]
    public class PlayerPrefsItemModel
    {
        public string key;
        public string value;

        public PlayerPrefsItemModel(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
