/*
 * Fields written to and read from saves.json by SaveSystem through JsonUtility.
 */
using System;

namespace Features.Saves
{
    [Serializable]
    public class SaveData
    {
        public string playerName;
        public int coin;
        public int valute;

        public bool learningCompleted;
        public string nextSpawnId;
    }
}
