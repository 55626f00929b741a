/*
 * A ScriptableObject that holds string key/value pairs. A dictionary serves lookups, and two
 * parallel serialized lists mirror it so Unity can save the pairs. Awake rebuilds the dictionary
 * from the lists, and every method that changes the data calls RefreshLists to write the lists
 * back. The static loaders return the asset found in Resources, or a new empty instance if none is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace UnityCloud
{
    public class BuildManifestObject : ScriptableObject
    {
        const string MANIFEST_PATH = "UnityCloudBuildManifest.scriptable";

        /// <summary>
        /// The entry at index i of keys pairs with the entry at index i of values. Both lists must
        /// stay the same length.
        /// </summary>
        [SerializeField]
        List<string> keys = new List<string>();

        [SerializeField]
        List<string> values = new List<string>();

        /// <summary>
        /// Not serialized, so after loading it is empty until Awake fills it from the lists.
        /// </summary>
        Dictionary<string, string> manifestDict = new Dictionary<string, string>();

        #region Methods
        /// <summary>
        /// Rebuilds both lists from scratch so they match the dictionary. The order of the pairs
        /// follows the dictionary's enumeration.
        /// </summary>
        void RefreshLists()
        {
            keys.Clear();
            values.Clear();

            foreach (var kvp in manifestDict) {
                keys.Add(kvp.Key);
                values.Add(kvp.Value);
            }
        }

        void Awake()
        {
            manifestDict.Clear();

            // A length mismatch stops loading. A repeated key would also throw, from
            // Dictionary.Add.
            if (keys.Count != values.Count)
                throw new Exception("Key/Value pair size mismatch.");

            for (int i = 0; i < keys.Count; ++i)
                manifestDict.Add(keys[i], values[i]);
        }

        public static BuildManifestObject LoadCloudBuildManifest()
        {
            return LoadFromResourcesOrCreateNew(MANIFEST_PATH);
        }

        public static BuildManifestObject LoadFromResourcesOrCreateNew(string resourcesPath)
        {
            var manifest = (BuildManifestObject)Resources.Load(resourcesPath, typeof(BuildManifestObject));

            if (manifest == null)
            {
                Debug.Log(string.Format("WARNING: Manifest not found at {0}, returning empty manifest object", resourcesPath));
                // The new instance is empty and is not saved as an asset.
                manifest = CreateInstance<BuildManifestObject>();
            }

            return manifest;
        }

        public void SetValue(string key, string value)
        {
            manifestDict[key] = value;
            RefreshLists();
        }

        public void SetValues(Dictionary<string, object> sourceDict)
        {
            foreach (var kvp in sourceDict)
            {
                // Null values become empty strings. Any other value is stored as its ToString()
                // text.
                string convertedValue = kvp.Value != null ? kvp.Value.ToString() : string.Empty;
                manifestDict[kvp.Key] = convertedValue;
            }

            RefreshLists();
        }

        public string GetValue(string key, string defaultValue)
        {
            string value = defaultValue;

            if (manifestDict.ContainsKey(key))
                value = manifestDict[key];

            return value;
        }

        public string GetValue(string key)
        {
            // A key whose stored value is null is treated the same as a missing key, so it throws.
            string value = GetValue(key, null);

            if (value == null)
                throw new KeyNotFoundException(string.Format("'{0}' not found.", key));

            return value;
        }

        public void ClearValues()
        {
            manifestDict.Clear();
            RefreshLists();
        }

        public Dictionary<string, string> ToDictionary()
        {
            // Returns the live dictionary, so edits made through it reach the serialized lists
            // only after a later SetValue, SetValues or ClearValues call.
            return manifestDict;
        }

        public string ToJson()
        {
            List<string> pairs = new List<string>(manifestDict.Keys.Count);

            foreach (var kvp in manifestDict)
            {
                pairs.Add(string.Format("\"{0}\":\"{1}\"", EscapeJson(kvp.Key), EscapeJson(kvp.Value)));
            }

            // The doubled braces are literal braces, so two pairs give {"a":"1","b":"2"}.
            return string.Format("{{{0}}}", string.Join(",", pairs.ToArray()));
        }

        static string EscapeJson(string text)
        {
            var sb = new StringBuilder();

            foreach (char c in text ?? string.Empty) {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }

            return sb.ToString();
        }

        public override string ToString()
        {
            var sb = new StringBuilder("[BuildManifestObject]\n");

            foreach (var kvp in manifestDict) {
                sb.AppendFormat("{0}={1}\n", kvp.Key, kvp.Value);
            }

            return sb.ToString();
        }
        #endregion // Methods
    }
}
