/*
 * Persists game data in two kinds of store: key-value pairs in PlayerPrefs, where typed objects
 * are held as JSON strings, and whole files under the Resources folder, the Data folder or the
 * persistent data path. Loads mirror saves. Load<T> returns null when the key is missing or empty,
 * and LoadFromResources returns an empty string for a missing asset. LoadAllFromInternalStorage
 * logs and skips any file it cannot read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Serialization;

using UnityEngine;

namespace Common.Serialization
{
    public static class SaverAndLoader
    {   
        public static bool HasData(string dataKey)
        {
			return PlayerPrefs.HasKey(dataKey);
        }

        public static void RemoveData(string dataKey)
		{
			PlayerPrefs.DeleteKey(dataKey);
		}

		public static void Save<T>(string dataKey, T dataToSave)
		{
			// Stored as a JSON string, so it must be read back with Load<T> under the same key.
			Save(dataKey, JsonSerializer.Serialize(dataToSave));
		}

		public static void Save(string dataKey, string dataToSave)
		{
			PlayerPrefs.SetString(dataKey, dataToSave);
		}

		public static void Save(string dataKey, int dataToSave)
		{
			PlayerPrefs.SetInt(dataKey, dataToSave);
		}

		public static void Save(string dataKey, float dataToSave)
		{
			PlayerPrefs.SetFloat(dataKey, dataToSave);
		}

		public static T Load<T>(string dataKey) where T : class
        {
            // A missing key yields the empty default, which maps to null without any attempt to
            // deserialize.
            var data = Load(dataKey, string.Empty);
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            
            return JsonSerializer.Deserialize<T>(data);
        }

		public static string Load(string dataKey, string defaultValue)
		{
			return PlayerPrefs.GetString(dataKey, defaultValue);
		}

		public static int Load(string dataKey, int defaultValue)
		{
			return PlayerPrefs.GetInt(dataKey, defaultValue);
		}

		public static float Load(string dataKey, float defaultValue)
		{
			return PlayerPrefs.GetFloat(dataKey, defaultValue);
		}

		public static void SaveToResources(string fileName, string dataToSave)
		{
			// Written under Application.dataPath with a .json extension, while LoadFromResources
			// reads by asset name, without the extension, through Resources.Load.
			string path = string.Format("{0}/Resources/{1}.json", Application.dataPath, fileName);
			
			if (!File.Exists(path))
			{
				var stream = File.Create(path);
				stream.Dispose();
				stream.Close();
			}
			
			File.WriteAllText(path, dataToSave);
		}

		public static string LoadFromResources(string fileName)
		{
			TextAsset data = Resources.Load<TextAsset>(fileName);
			if (data != null)
			{
				return data.text;
			}
			return string.Empty;
		}

		public static IDictionary<string,string> LoadAllFromResources(string folderName)
		{
			TextAsset[] dataResources = Resources.LoadAll<TextAsset>(folderName);
			// ToDictionary throws if two loaded assets share a name.
			return dataResources.ToDictionary(n => n.name, a => a.text);
		}

		public static string LoadFromData(string fileName)
		{
			string path = Application.dataPath + "/Data/" + fileName + ".json";
			// ReadAllText throws when the file is missing, and an empty file gives an empty
			// string.
			string data = File.ReadAllText(path);
			if (!string.IsNullOrEmpty(data))
			{
				return data;
			}
			return string.Empty;
		}

		public static void SaveToInternalStorage(string fileName, string dataToSave)
		{
			// Files go directly into persistentDataPath, which LoadAllFromInternalStorage reads
			// back keyed by file name.
			string path = Path.Combine(Application.persistentDataPath, fileName);
			if (!File.Exists(path))
			{
				var stream = File.Create(path);
				stream.Dispose();
				stream.Close();
			}

			File.WriteAllText(path, dataToSave);
		}

		public static string LoadFromInternalStorage(string fileName)
		{
			string path = Path.Combine(Application.persistentDataPath, fileName);
			// There is no existence check here, so a missing file throws.
			return File.ReadAllText(path);
		}

		public static IDictionary<string,string> LoadAllFromInternalStorage()
		{
			var dictionary = new Dictionary<string, string>();

			string dataPath = Application.persistentDataPath;		
			if (!Directory.Exists(dataPath))
			{
				return dictionary;
			}

			// Only files at the top level are read; subdirectories are not searched.
			var dataFiles = Directory.GetFiles(dataPath);
			for (var i = 0; i < dataFiles.Length; i++)
			{
				// A file that cannot be read is logged and skipped, so one bad file does not stop
				// the rest.
				try
				{
					dictionary.Add(Path.GetFileName(dataFiles[i]), File.ReadAllText(dataFiles[i]));
				}
				catch (System.Exception exception)
				{
					Debug.LogError(exception.Message);
				}
			}
			return dictionary;
		}
    }
}
