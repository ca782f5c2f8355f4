/*
 * Saves and loads PlayerData as JSON in player.nec under the persistent data path; loading logs an
 * error and returns null when the file is absent.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;


public class SaveSystem
{
    public static void SavePlayer (Player player)
    {   
        string path = Application.persistentDataPath + "/player.nec";

        PlayerData data = new PlayerData(player);

        File.WriteAllText(path, JsonUtility.ToJson(data));
    }

    public static PlayerData loadPlayer ()
    {
        string path = Application.persistentDataPath + "/player.nec";
        if (File.Exists(path))
        {
            return JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));
        } else
        {
            Debug.LogError("No save file in " + path);
            return null;
        }
    }
}
