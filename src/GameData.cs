/*
 * Top level of a game JSON file, parsed by DataController.LoadGameData into its round array.
 */
using UnityEngine;

[System.Serializable]
public class GameData {
    public RoundData[] allRoundData;
}
