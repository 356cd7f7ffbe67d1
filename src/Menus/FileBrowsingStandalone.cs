/*
 * Moves the game's save files in and out of a single archive file through the platform's native
 * open and save dialogs. Only files whose names appear in SaveDataManager.referenceSaveFileNames
 * are ever archived, backed up or restored, and both directions work directly in
 * Application.persistentDataPath. Import first renames the current saves to ".bak" and then
 * extracts the chosen archive. If extraction throws, it puts the backups back, and if it succeeds
 * it marks one save as imported and resets the game. Export zips the matching files, with no
 * folder prefix, to the chosen path.
 */
using System.IO;
using Ionic.Zip;
using SFB;
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Menus
{
    public class FileBrowsingStandalone : MonoBehaviour
    {
        public void ImportFiles()
        {
            Cursor.visible = true;

            // The filter allows only the "wag" extension and multiselect is false, so at most
            // paths[0] is used.
            string[] paths = StandaloneFileBrowser.OpenFilePanel("Upload Save File", "", "wag", false);
            // A cancelled dialog gives an empty array, and the method leaves every file untouched.
            if (paths.Length == 0)
            {
                return;
            }

            DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
            // This listing is taken before any backup and is reused in the catch block to tell
            // which save files existed before the import began.
            FileInfo[] saveFiles = dir.GetFiles();

            // Back up current save files
            foreach (FileInfo file in saveFiles)
            {
                foreach (string safeFileName in SaveDataManager.referenceSaveFileNames)
                {
                    if (file.Name.Equals(safeFileName))
                    {
                        // File.Move throws if the destination already exists, so a backup from an
                        // earlier import is deleted first.
                        if (File.Exists(file.FullName + ".bak"))
                        {
                            File.Delete(file.FullName + ".bak");
                        }

                        // Moving the save aside means an archive entry with the same name does not
                        // collide with an existing file when it is extracted.
                        File.Move(file.FullName, file.FullName + ".bak");
                    }
                }
            }


            try
            {
                using (ZipFile zip = ZipFile.Read(paths[0]))
                {
                    foreach (ZipEntry e in zip)
                    {
                        // Entries whose resolved path leaves the save folder, for example "../x",
                        // are logged and skipped rather than extracted.
                        if (!IsInsideFolder(Application.persistentDataPath, e.FileName))
                        {
                            Debug.LogWarning("Skipping archive entry outside the save folder: " + e.FileName);
                            continue;
                        }

                        e.Extract(Application.persistentDataPath);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error Extracting .wag with exception " + ex + ".");

                // Put the backed up save files back
                foreach (string safeFileName in SaveDataManager.referenceSaveFileNames)
                {
                    // Each reference file is deleted, because it may be partly extracted, and its
                    // backup is restored only if it appeared in the earlier listing. A save that
                    // did not exist before the import stays absent.
                    string saveFile = Path.Combine(Application.persistentDataPath, safeFileName);
                    File.Delete(saveFile);
                    if (System.Array.Exists(saveFiles, file => file.Name.Equals(safeFileName)))
                    {
                        File.Move(saveFile + ".bak", saveFile);
                    }
                }

                return;
            }

            // After a successful extraction, this save, if present, is loaded, gets
            // flag_isimporteddata set to true and is written back.
            if (SaveDataManager.SaveExists("HotCoffee.dat"))
            {
                Debug.Log("Stamping Espresso Mode as Imported.");
                GameData data = SaveDataManager.LoadData("HotCoffee.dat");
                data.SetValue<bool>("flag_isimporteddata", true);
                SaveDataManager.SaveData(data, "HotCoffee.dat");
            }

            GlobalManager.Instance.ShowSaveIndicator();
            GlobalManager.Instance.ResetGame();
        }

        /// <summary>
        /// Resolves the entry against the folder and checks that the resulting full path still
        /// begins with the folder path. For folder "/data/save", the entry "a.dat" gives
        /// "/data/save/a.dat", which is accepted, while "../x" resolves to "/data/x" and is
        /// rejected.
        /// </summary>
        private static bool IsInsideFolder(string folder, string entryName)
        {
            try
            {
                // The trailing separator is normalised to exactly one, so a sibling such as
                // "/data/save2" cannot pass the prefix test for "/data/save".
                string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string target = Path.GetFullPath(Path.Combine(basePath, entryName));
                return target.StartsWith(basePath, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                // Any failure while resolving the path, such as invalid characters, counts as
                // outside the folder.
                return false;
            }
        }

        public void ExportFiles()
        {
            Cursor.visible = true;
            string fileName = StandaloneFileBrowser.SaveFilePanel("Save Whipped and Steamy Cosplay Café Save File", "", "WhippedAndSteamyCCSave", "wag");

            // A cancelled save dialog returns an empty string.
            if (fileName == "")
            {
                Debug.LogWarning("Canceled operation or error happened.");
                return;
            }

            string zipFileName = Application.persistentDataPath + "WhippedAndSteamyCCSave.wag";

            DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
            FileInfo[] saveFiles = dir.GetFiles();

            using (ZipFile zip = new ZipFile())
            {
                // A threshold of -1 turns off DotNetZip's parallel deflate, so compression runs on
                // one thread.
                zip.ParallelDeflateThreshold = -1;
                foreach (FileInfo file in saveFiles)
                {
                    foreach (string safeFileName in SaveDataManager.referenceSaveFileNames)
                    {
                        if (file.Name.Equals(safeFileName))
                        {
                            // An empty directory puts each file at the archive root, which is
                            // where ImportFiles extracts to.
                            zip.AddFile(file.FullName, "");
                        }
                    }
                }

                try
                {
                    zip.Save(fileName);
                }
                catch (System.ArgumentException ex)
                {
                    Debug.LogError("Error Compressing .zip with exception " + ex + ".");
                    return;
                }

                Debug.Log("Sucessfully Compressed .zip at " + zipFileName + ".");
            }
        }
    }
}
