/*
 * Static entry point to save data: EnsureInitialized creates the shared SaveData and its
 * SaveSystem once and loads from disk; Save and Load need it called first, or _saveSystem is null.
 */
namespace Features.Saves
{
    public class Saves
    {
        public static SaveData Data;
        private static SaveSystem _saveSystem;

        public static void EnsureInitialized()
        {
            if (_saveSystem != null) return;

            Data = new SaveData();
            _saveSystem = new SaveSystem(Data);
            Load();
        }

        public static void Save()
        {
            _saveSystem.Save();
        }

        public static void Load()
        {
            _saveSystem.Load();
        }
    }
}
