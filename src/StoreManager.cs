/*
 * Adds the given coins to the saved coin total, which starts from 0.
 */
using UnityEngine;

public class StoreManager
{
    public static void AddCoins(int coins, bool flag)
    {
        PlayerPrefs.SetInt(GameEnums.totalCoins, PlayerPrefs.GetInt(GameEnums.totalCoins) + coins);
    }
}
