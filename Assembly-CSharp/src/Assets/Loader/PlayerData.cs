/*
 * Serializable snapshot of a Player's level, character and health, used for JSON saving.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public int level;
    public int health;
    public int character;
    
    public PlayerData (Player player)
    {
        level = player.level;
        character = player.character;
        health = player.health;
    }
}
