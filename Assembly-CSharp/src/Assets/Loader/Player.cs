/*
 * Holds the player's level, character and health, and saves or restores them through SaveSystem.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public int level = 1;
    public int character = 1;
    public int health = 3;
    public void SavePlayer()
    {   
        SaveSystem.SavePlayer(this);
    }

    public void LoadPlayer()
    {
        PlayerData data = SaveSystem.loadPlayer();
        // With no save file, the current values stay unchanged.
        if (data == null)
        {
            return;
        }
        
        level = data.level;
        character = data.character;
        health = data.health; 
    }
}
