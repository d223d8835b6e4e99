/*
 * Stores objects as JSON text in files named key plus ".txt" inside a Saves folder under
 * Application.persistentDataPath, using JsonUtility. Save creates the folder when needed and
 * overwrites the file. Load returns default when the file is missing or parsing throws
 * ArgumentException. FileExists checks the same path, and EraseData replaces the folder with an
 * empty one.
 */
using System;
using System.IO;
using UnityEngine;

public static class SaveSystem
{
    //Save using serialise
    public static void Save<T>(T saveobject, string key)
    {
        string folderPath = Application.persistentDataPath + "/Saves/";
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(folderPath);

        string path = folderPath + key + ".txt";

        File.WriteAllText(path, JsonUtility.ToJson(saveobject));
        Debug.Log("Saved " + key + " at " + folderPath + key);
    }

    //Load
    public static T Load<T>(string key)
    {

        // The extension is added at each use below, so keys must match those passed to Save.
        string path = Application.persistentDataPath + "/Saves/" + key;

        if (File.Exists(path + ".txt"))
        {
            T data;

            Debug.Log("Loading File: " + key + " at " + path + ".txt");
            try
            {
                // Only ArgumentException is caught; other exceptions, such as read failures,
                // propagate to the caller.
                data = JsonUtility.FromJson<T>(File.ReadAllText(path + ".txt"));
            }
            catch (ArgumentException)
            {
                Debug.LogError("Cannot read save file in: " + path);
                // For class types default is null.
                return default;
            }
            return data;
        }
        else
        {
            Debug.LogError("Cannot find save file in: " + path);
            return default;
        }
    }

    public static bool FileExists(string key)
    {
        string path = Application.persistentDataPath + "/Saves/" + key + ".txt";
        return File.Exists(path);
    }

    public static void EraseData()
    {
        string folderPath = Application.persistentDataPath + "/Saves/";
        DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
        // The recursive delete removes every save, and the folder is then recreated so later saves
        // find it.
        if (dirInfo.Exists) dirInfo.Delete(true);
        Directory.CreateDirectory(folderPath);


    }
}
