/*
 * One question from the game JSON: its text and the answers that ShowQuestion turns into buttons.
 */
using UnityEngine;

[System.Serializable]
public class QuestionData{
    public string questionText;
    public AnswerData[] answers;
}
