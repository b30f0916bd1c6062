/*
 * Stores one SaveData instance as JSON under Application.persistentDataPath; Load fills that same
 * object back in.
 */
using System.IO;
using UnityEngine;

namespace Features.Saves
{
    public class SaveSystem
    {
        private SaveData _saveData;
        private const string JSON_FILE_NAME = "saves.json";

        private string GetPath()
        {
            return Path.Combine(Application.persistentDataPath, JSON_FILE_NAME);
        }

        public SaveSystem(SaveData saveData)
        {
            _saveData = saveData;
        }

        public void Save()
        {
            var jsonData = JsonUtility.ToJson(_saveData, true);
            File.WriteAllText(GetPath(), jsonData);
        }

        public void Load()
        {
            var path = GetPath();
            
            if (!File.Exists(path))
            {
                Debug.Log("Cannot find save file. Created new");
                
                // With no file yet, the current in-memory values are written first, so the read
                // below always finds a file.
                File.WriteAllText(path, JsonUtility.ToJson(_saveData));
            }

            var data = File.ReadAllText(path);
            // Overwrites fields of the existing instance instead of making a new one, so holders
            // of the reference see loaded values.
            JsonUtility.FromJsonOverwrite(data, _saveData);
        }
    }
}
