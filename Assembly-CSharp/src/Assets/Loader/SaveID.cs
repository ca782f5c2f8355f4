/*
 * Static save-slot number, set by MainMenu and used as InGameMenu's save key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SaveID: MonoBehaviour
{
    public static int saveID;
}
