/*
 * Each answer button shows one AnswerData. When clicked, it shows the controller's correct or
 * wrong panel, then after two seconds hides both panels and passes the answer's isCorrect to
 * GameController.AnswerButtonClicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]public class AnswerData
{
    public string answerText;
    public bool isCorrect;
}

public class AnswerButton : MonoBehaviour
{
    public Text answerText;
    private GameController gameController;
    private AnswerData answerData;
    private void Start()
    {
        gameController = FindObjectOfType<GameController>();
    }

    /// <summary>
    /// GameController.ShowQuestion calls this on a pooled button. HandleClick later reads the
    /// stored data, so SetUp must run before any click.
    /// </summary>
    public void SetUp(AnswerData data)
    {
        answerData = data;
        answerText.text = answerData.answerText;

    }

    IEnumerator Countdown(){
        while(true){
            yield return new WaitForSeconds(2);
            gameController.panT.gameObject.SetActive(false);
           gameController.panF.gameObject.SetActive(false);
            gameController.AnswerButtonClicked(answerData.isCorrect);
        }
    }

    public void HandleClick()
    {
        if(answerData.isCorrect){
            gameController.panT.gameObject.SetActive(true);
            StartCoroutine(Countdown());
         }else{
             gameController.panF.gameObject.SetActive(true);
            StartCoroutine(Countdown());
         }
    }
}
