/*
 * Runs one quiz round. Start takes the round from the persistent DataController, shuffles the
 * question order into questList and shows the first question, while Update counts down the time
 * limit. Answer buttons come from the object pool and call back AnswerButtonClicked, which scores
 * the answer and then either shows the next question or ends the round. EndRound stops the timer
 * and swaps the question panel for the end panel, whether time ran out or the last question was
 * answered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class GameController : MonoBehaviour
{
    private List<GameObject> answerButtonGameObjects = new List<GameObject>();
    public SimpleObjectPool answerButtonObjectPool;
    public Text questionText;
    public Text scoreDisplay;
    public Text timeRemainingDisplay;
    public Transform answerButtonParent;
    public GameObject questionDisplay;
    public GameObject roundEndDisplay;
    public Text highScoreDisplay;

    private DataController dataController;
    private RoundData currentRoundData;
    private QuestionData[] questionPool;
    private bool isRoundActive;
    private float timeRemaining;
    private int playerScore;
    private int questionIndex;

    /// <summary>
    /// Start replaces whatever is assigned here with tag lookups. AnswerButton shows and hides
    /// these two panels.
    /// </summary>
    public GameObject panT;
    public GameObject panF;
    public Animator anim;

    public Text questionTotal;
    public Text questionActual;

    public int preguntaActual;

    List<int> questList = new List<int>();

    private int aleatoreo;
    private int largo;


    private void Start()
    {
        dataController = FindObjectOfType<DataController>();
        currentRoundData = dataController.GetCurrentRoundData();
        questionPool = currentRoundData.questions;
        timeRemaining = currentRoundData.timeLimitInSeconds;

        UpdateTimeRemainingDisplay();

        // The lookup happens before hiding, because FindGameObjectWithTag only finds active
        // objects.
        panT = GameObject.FindGameObjectWithTag("panTrue");
        panT.gameObject.SetActive(false);

        panF = GameObject.FindGameObjectWithTag("panFalse");
        panF.gameObject.SetActive(false);

        largo = questionPool.Length;
        questionTotal.text = largo.ToString();
        // questList must be filled before ShowQuestion, which indexes it with questionIndex.
        GetListaRandom();
        playerScore = 0;
        questionIndex = 0;


        ShowQuestion();
        isRoundActive = true;
    }

    private void Update()
    {
        if (isRoundActive)
        {
            // Time.deltaTime is the seconds since the last frame, so a 60-second limit runs out
            // after about 60 seconds. The display rounds, so 12.6 shows as 13.
            timeRemaining -= Time.deltaTime;
            UpdateTimeRemainingDisplay();

            if (timeRemaining<=0)
            {
                EndRound();
            }
        }
    }

    /// <summary>
    /// Fills questList with indices into questionPool. Every index is checked with Contains before
    /// it is added, so no question repeats. After a repeated draw it keeps drawing until every index
    /// is in.
    /// </summary>
    private void GetListaRandom()
    {
        for (int i = 0; i < questionPool.Length; i++)
        {
            aleatoreo = Random.Range(0, questionPool.Length);
            // Trace with 3 questions: draws 2, then 2 again. The inner loop adds 0 and 1 in some
            // order until Count is 3. Later outer draws then hit Contains, and the while exits at
            // once.
            if(questList.Contains(aleatoreo)){
                while (questList.Count < questionPool.Length)
                {
                    aleatoreo = Random.Range(0, questionPool.Length);
                    if(questList.Contains(aleatoreo))
                        continue;
                    questList.Add(aleatoreo);
                }
            }else{
            questList.Add(aleatoreo);
            }
        }
    }

    private void ShowQuestion()
    {
        RemoveAnswerButtons();
        // questList maps play order to pool index: with [2,0,1] the first question shown is
        // questionPool[2]. preguntaActual is the 1-based position shown to the player.
        QuestionData questionData = questionPool[questList[questionIndex]];
        preguntaActual = questionIndex+1;
        questionActual.text = preguntaActual.ToString();
        questionText.text = questionData.questionText;

        for(int i = 0; i < questionData.answers.Length; i++)
        {
            GameObject answerButtonGameObject = answerButtonObjectPool.GetObject();
            answerButtonGameObjects.Add(answerButtonGameObject);
            // The pool hands objects out unparented, so each button is placed under
            // answerButtonParent and rescaled to one.
            answerButtonGameObject.transform.SetParent(answerButtonParent);
            answerButtonGameObject.transform.localScale = Vector3.one;

            AnswerButton answerButton = answerButtonGameObject.GetComponent<AnswerButton>();
            answerButton.SetUp(questionData.answers[i]);
        }
    }

    private void RemoveAnswerButtons(){
        // The previous question's buttons go back to the pool before new ones are taken.
        while (answerButtonGameObjects.Count > 0)
        {
            answerButtonObjectPool.ReturnObject(answerButtonGameObjects[0]);
            answerButtonGameObjects.RemoveAt(0);
        }
    }
    public void AnswerButtonClicked(bool isCorrect)
    {
        if(isCorrect)
        {
            playerScore += currentRoundData.pointsAddedForCorrectAnswer;
            scoreDisplay.text = playerScore.ToString();
        }

        // With 5 questions, an answer at questionIndex 4 gives 5 > 5, which is false, so the round
        // ends instead of advancing.
        if(questList.Count > questionIndex + 1)
        {
            questionIndex++;
            ShowQuestion();
        }
        else
        {
            EndRound();
        }
        
    }

    private void UpdateTimeRemainingDisplay(){
        timeRemainingDisplay.text = Mathf.Round(timeRemaining).ToString();
    }

    public void EndRound()
    {
        isRoundActive = false;
        questionDisplay.SetActive(false);
        roundEndDisplay.SetActive(true);
        
    }

    public void BacktoMenu()
    {
        SceneManager.LoadScene("1_inicioMenu");
    }

    public void quitGame()
    {
        Application.Quit();
    }
}
