/*
 * One round from the game JSON: time limit, points per correct answer and its questions.
 */
using UnityEngine;
[System.Serializable]
public class RoundData{
    public string name;
    public int timeLimitInSeconds;
    public int pointsAddedForCorrectAnswer;
    public QuestionData[] questions;

}
