using UnityEngine;
using TMPro;

public class CharacterMenu : MonoBehaviour
{
    public TextMeshProUGUI coinText;
    public float rotateSpeed;
    public GameObject[] characters;
    public GameObject[] buyButtons;
    public GameObject[] texts;

    public int currentCharacter = 0;
    /// <summary>
    /// One char per character: '1' owned, '0' locked; with 4 characters a new player gets "1000".
    /// </summary>
    string charArray;

    /* (Start) Initialize purchased character array & start game by displaying character 0 (currentCharacter == 0) */
    void Start()
    {
        InitializePurchasedCharactersArray();

        characters[currentCharacter].SetActive(true);
        texts[currentCharacter].SetActive(true);
        if(charArray[currentCharacter] == '0')
        {
            buyButtons[currentCharacter].SetActive(true);
        }
    }

    void Update()
    {
        Lookatmouse();
        UpdateCoinsNumber();
    }

    /* (InitializePurchasedCharactersArray) If this is the first time the player is booting the game, or some situation has disabled their
     * previously purchased characters, initialize the array all the way to 0 (only character 1 is purchased) */
    private void InitializePurchasedCharactersArray()
    {
        // GetString returns an empty string when the key has never been saved.
        string ca = PlayerPrefs.GetString("charArray");

        // A missing value or a length that no longer matches the characters array is rebuilt, so
        // only index 0 is owned afterwards.
        if(ca == "" || ca.Length != characters.Length)
        {
            ca = "1";
            for (int i = 0; i < characters.Length-1; i++)
            {
                ca = ca + "0";
            }
        }

        charArray = ca;
        // Written back every Start so the stored string always has the current length.
        PlayerPrefs.SetString("charArray", charArray);
    }

    /* (UpdateCoinsNumber) Updates a room's number of coins - probably a vestigal function now, but used all the time still */
    void UpdateCoinsNumber()
    {
        int coins = PlayerPrefs.GetInt("coins");

        // Coins are read from PlayerPrefs every frame, so a purchase shows on the next frame.
        coinText.text = coins + " X ";
    }

    /* (UpdateCharacter) Update the PlayerPrefs (collection of persistent variables) w/ the index of the current character in the list */
    void UpdateCharacter()
    {
        PlayerPrefs.SetInt("currentCharacter", currentCharacter);
    }

    /* (NextCharacter) Iterates character index one more, displaying the new character. Turns off all other characters, also disabling the respective
     * buy button if the character has not yet been purchased (and then enabling the buy button so the player may purchase the character) */
    public void NextCharacter()
    {
        // Reset to a 180 degree turn about Y before hiding, so the character reappears facing the
        // same way whatever the mouse rotated it to.
        characters[currentCharacter].transform.rotation = Quaternion.identity;
        characters[currentCharacter].transform.rotation *= Quaternion.Euler(0, 180, 0);

        characters[currentCharacter].SetActive(false);
        texts[currentCharacter].SetActive(false);
        buyButtons[currentCharacter].SetActive(false);

        // Wraps past the end: with 5 characters, index 4 goes to 0.
        currentCharacter = (currentCharacter + 1) % characters.Length;

        characters[currentCharacter].SetActive(true);
        texts[currentCharacter].SetActive(true);

        if (charArray[currentCharacter] == '0')
        {
            // A locked character is shown but not saved as the selection; the last owned index
            // before it is stored instead, e.g. "1010" at index 3 stores 2.
            buyButtons[currentCharacter].SetActive(true);

            /* Loop back around - if the current character is not purchased and the previous characters were not purchased either, curent pointer should stay at 0 */
            int lastPurchaseOrDefault = (PlayerPrefs.GetString("charArray")).Substring(0,currentCharacter).LastIndexOf("1");
            PlayerPrefs.SetInt("currentCharacter", lastPurchaseOrDefault);
        }
        else
        {
            UpdateCharacter();
        }
    }

    /* (PreviousCharacter) Iterates character index backwards by one, displaying the new character. Otherwise it is the same as next character.
     * Added ghost code handling for if the first index becomes negative (just skip to the farthest index rather than .. not being able to go back) */
    public void PreviousCharacter()
    {
        characters[currentCharacter].transform.rotation = Quaternion.identity;
        characters[currentCharacter].transform.rotation *= Quaternion.Euler(0, 180, 0);

        characters[currentCharacter].SetActive(false);
        texts[currentCharacter].SetActive(false);
        buyButtons[currentCharacter].SetActive(false);
        currentCharacter--;

        // Wraps below zero: index 0 goes to the last character.
        if (currentCharacter < 0)
        {
            currentCharacter += characters.Length;
        }

        characters[currentCharacter].SetActive(true);
        texts[currentCharacter].SetActive(true);

        if (charArray[currentCharacter] == '0')
        {
            buyButtons[currentCharacter].SetActive(true);

            // Stores the first owned index at or after the current one, or 0 when none exists;
            // "1010" at index 1 stores 2, at index 3 stores 0.
            int firstPurchaseOrDefault = Mathf.Max(0, (PlayerPrefs.GetString("charArray")).IndexOf("1", currentCharacter));
            PlayerPrefs.SetInt("currentCharacter", firstPurchaseOrDefault);
        }
        else
        {
            UpdateCharacter();
        }
    }

    /* (purchase) Attempt to purchase character by subtracting player coins, setting the character as purchased & enabled, and updating both arrays */
    public void purchase()
    {
        int coins = PlayerPrefs.GetInt("coins");

        // A character costs 500 coins; with fewer, nothing is changed.
        if (coins < 500)
        {
            return;
        }

        coins -= 500;
        PlayerPrefs.SetInt("coins", coins);
        buyButtons[currentCharacter].SetActive(false);

        // Strings are immutable, so the flag is flipped through a char array and the string
        // rebuilt before saving.
        char[] ca = charArray.ToCharArray();
        ca[currentCharacter] = '1';
        charArray = new string(ca);
        PlayerPrefs.SetString("charArray", charArray);

        // The newly bought character becomes the saved selection.
        UpdateCharacter();
    }

    /* (Lookatmouse) Rotates the displayed character towards the mouse while the left mouse button is held */
    void Lookatmouse()
    {
        Plane playerPlane = new Plane(Vector3.up, characters[currentCharacter].transform.position);

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        float enter = 0f;

        // Rotation happens only while the left button is held and the mouse ray hits the
        // horizontal plane through the character.
        if (playerPlane.Raycast(ray, out enter) && Input.GetMouseButton(0))
        {
            Vector3 hitPoint = ray.GetPoint(enter);

            Quaternion dest = Quaternion.LookRotation(hitPoint - characters[currentCharacter].transform.position);

            // The Slerp fraction is rotateSpeed * deltaTime; with rotateSpeed 5 at 60 fps each
            // frame covers about 8% of the remaining angle, so turning eases out.
            characters[currentCharacter].transform.rotation = Quaternion.Slerp(characters[currentCharacter].transform.rotation, dest, rotateSpeed * Time.deltaTime);
        }
    }
}
