using UnityEngine;
using UnityEngine.UI;

public class EnterName : MonoBehaviour
{
    public GameObject inputField;
    public static string userName = "player1";

    /* (storeName) Function that changes the independent var userName, called from UI */
    public void storeName()
    {
        string tempName = inputField.GetComponent<Text>().text;
        // Empty input keeps the previous name, which is still saved under "Username".
        if (tempName.Length > 0)
        {
            userName = tempName;
        }
        PlayerPrefs.SetString("Username", userName);
    }
}
