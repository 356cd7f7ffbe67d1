using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using UnityEngine;
using MideLix.Shipyard.Security;

namespace MideLix.CosplayCafe.Singletons
{
    // Key-value store of the saved data, each value held as JSON.
    [System.Serializable]
    public class GameData
    {
        /// <summary>
        /// Every value is stored as a JSON string, so read it back with the same type it was stored
        /// as. The dictionary must exist before any call; CreateNewData creates it.
        /// </summary>
        public Dictionary<string, string> storedData;

        /// <summary>
        /// Overwrites any earlier value under the same key.
        /// </summary>
        public void SetValue<T>(string key, T value)
        {
            storedData[key] = JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// A missing key gives default(T): a missing flag reads as false and a missing int as 0.
        /// </summary>
        public T ReturnValue<T>(string key)
        {
            if (storedData.ContainsKey(key))
            {
                return JsonConvert.DeserializeObject<T>(storedData[key]);
            }
            else
            {
                return default(T);
            }
        }

        public bool Contains(string key)
        {
            if (storedData.ContainsKey(key))
            {
                return true;
            }

            return false;
        }
    }

    // Only lets the types a save file holds be deserialized
    public sealed class GameDataBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves only GameData, the string dictionary with its pair and string parts, and string
        /// comparers from the core library. Any other type name in the file throws, so the whole
        /// load fails.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // GameData is matched by full name only, so the assembly name written in the file does
            // not matter for it.
            if (typeName == typeof(GameData).FullName)
            {
                return typeof(GameData);
            }

            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);

            // The comparer case admits whichever string equality comparer the dictionary was
            // serialized with.
            if (type == typeof(Dictionary<string, string>) || type == typeof(KeyValuePair<string, string>) || type == typeof(KeyValuePair<string, string>[]) || type == typeof(string)
                || (type != null && type.Assembly == typeof(object).Assembly && typeof(IEqualityComparer<string>).IsAssignableFrom(type)))
            {
                return type;
            }

            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }

    // Save Data Manager (handles just the serialization of game data)
    public class SaveDataManager : MonoBehaviour
    {
        /// <summary>
        /// Every save file name the game uses; TransferLegacyData checks and copies exactly these.
        /// </summary>
        public static string[] referenceSaveFileNames = { "CaffiesJournal.dat", "HotCoffee.dat", "BigChug.dat" };

        public static void SaveData(GameData playerData, string filePath)
        {
            // Path of file on player device where PlayerData will be saved
            string destination = Application.persistentDataPath + Path.DirectorySeparatorChar + filePath;

            // File stream management
            BinaryFormatter formatter = new BinaryFormatter();
            // FileMode.Create truncates an existing file, so each save replaces the whole file.
            FileStream file = File.Open(destination, FileMode.Create);

            try
            {
                // Save the binary file
                formatter.Serialize(file, playerData);
            }
            finally
            {
                // Dispose of file stream
                file.Close();
            }
        }

        public static GameData LoadData(string filePath)
        {
            // Path of the file on the player device where PlayerData is saved
            string source = Application.persistentDataPath + Path.DirectorySeparatorChar + filePath;

            // Check to see if the file exists at the destination
            if (File.Exists(source))
            {
                GameData returnData = null;

                // If the file exists, load it
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new GameDataBinder();
                FileStream file = File.Open(source, FileMode.Open);

                try
                {
                    // Format the data file as "GameData"
                    returnData = (GameData)formatter.Deserialize(file);
                }
                finally
                {
                    // Dispose of the file stream
                    file.Close();
                }

                // Check the legacy data to see if it needs converting over to the new data type
                if (!returnData.storedData.ContainsKey("game_version"))
                {
                    // The converted data already holds the current game_version, so the version
                    // block below is skipped and nothing is written back during this load.
                    returnData = ConvertLegacyGameData(returnData);
                }

                // Check the loaded data implied game version against the real game version
                int realGameVersion = FindObjectOfType<GameCheck>().gameCheckInfo.gameVersion;

                // If there's a mismatch, update the data to the new version
                if (!returnData.Contains("game_version") || returnData.ReturnValue<int>("game_version") != realGameVersion)
                {
                    // First, check to see if the player matches the criteria for an Imported Save
                    if (!returnData.ReturnValue<bool>("is_globaldata") && !returnData.ReturnValue<bool>("flag_isendless"))
                    {
                        // A missing game_version reads as 0 here.
                        if (returnData.ReturnValue<int>("game_version") != realGameVersion)
                        {
                            // Add an Imported flag
                            Debug.Log("Stamping Espresso Mode as Imported.");
                            returnData.SetValue("flag_isimporteddata", true);
                        }
                    }

                    // Stamping the current version means the next load of this file skips this
                    // block.
                    returnData.SetValue("game_version", realGameVersion);

                    // Trigger the save indicator
                    GlobalManager.Instance.ShowSaveIndicator();

                    // Written back under the same file name, so the upgrade runs once per file.
                    SaveData(returnData, filePath);
                }

                return returnData;
            }
            else
            {
                // No data found at this path
                return null;
            }
        }

        public static GameData LoadOrCreateData(string filePath)
        {
            // Null means the file is absent; a file that fails to deserialize throws instead.
            GameData loadedData = LoadData(filePath);

            if (loadedData == null)
            {
                return CreateNewData();
            }
            else
            {
                return loadedData;
            }
        }

        public static bool SaveExists(string filePath)
        {
            string source = Application.persistentDataPath + Path.DirectorySeparatorChar + filePath;

            if (File.Exists(source))
            {
                return true;
            }

            return false;
        }

        public static void DeleteFile(string filePath)
        {
            string source = Application.persistentDataPath + Path.DirectorySeparatorChar + filePath;

            if (File.Exists(source))
            {
                File.Delete(source);
            }
        }

        public static GameData CreateNewData()
        {
            GameData newData = new GameData
            {
                storedData = new Dictionary<string, string>()
            };

            int realGameVersion = FindObjectOfType<GameCheck>().gameCheckInfo.gameVersion;
            // Every new store starts with game_version, so LoadData treats it as current.
            newData.SetValue("game_version", realGameVersion);

            return newData;
        }

        // - Legacy Support && Data Transfer
        public static GameData ConvertLegacyGameData(GameData gameData)
        {
            // The result starts with the current game_version, and the copied entries then
            // overwrite any entries with the same keys.
            GameData newGameData = CreateNewData();

            if (gameData.storedData.Count > 0)
            {
                foreach (KeyValuePair<string, string> data in gameData.storedData)
                {
                    newGameData.storedData[data.Key] = data.Value;
                }
            }

            // Only saves that are neither global data nor endless mode get the imported flag.
            if (!newGameData.ReturnValue<bool>("is_globaldata") && !newGameData.ReturnValue<bool>("flag_isendless"))
            {
                // Add an Imported flag
                Debug.Log("Stamping Espresso Mode as Imported.");
                newGameData.SetValue("flag_isimporteddata", true);
            }

            return newGameData;
        }

        // - Legacy data transfer function
        public static void TransferLegacyData()
        {
            // Any save already under the current path ends the transfer, so copies never land on
            // existing files.
            try
            {
                // Check to see if there's data in the current Persistent Data Path used by Unity
                foreach (string fileName in referenceSaveFileNames)
                {
                    if (SaveExists(fileName))
                    {
                        // If we found save data, there's nothing to transfer
                        return;
                    }
                }

                // Get the expected save data path
                string sibling = Directory.GetParent(Application.persistentDataPath).ToString();

                // The legacy folder is a sibling of the current persistent data path, named
                // "Cosplay Cafe".
                string prevDataPath = sibling + Path.DirectorySeparatorChar + "Cosplay Cafe" + Path.DirectorySeparatorChar;
                string newDataPath = Application.persistentDataPath + Path.DirectorySeparatorChar;

                // Copy each legacy save file
                foreach (string fileName in referenceSaveFileNames)
                {
                    string prevPath = prevDataPath + fileName;

                    // Check to see if there's a save at the path set by the previous path
                    if (File.Exists(prevPath))
                    {
                        // Copy the legacy save data to the new save data path
                        File.Copy(prevPath, newDataPath + fileName);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Failures are only logged; files copied before the error stay in place.
                Debug.LogError(e.ToString());
                return;
            }
        }
    }
}
