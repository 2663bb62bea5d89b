/*
 * Persistent loader that gets a game JSON file and holds its rounds for the quiz scene. Start
 * keeps the object across scene loads and opens the start menu. iniMenuController.goGame later
 * starts LoadGameData, which stores allRoundData and opens 2_MenuScreen once the server or the
 * local fallback yields data. GameController then reads the round through GetCurrentRoundData.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class DataController : MonoBehaviour
{
    private RoundData[] allRoundData;
    /// <summary>
    /// Base URL that menu.json and the subject/level/file paths are appended to, so it must end
    /// with a slash.
    /// </summary>
    public string jsonPath = "http://content.example/_assets/motor/";

    private void Start()
    {
        // The menu and game scenes find this object with FindObjectOfType, so it has to survive
        // their scene loads.
        DontDestroyOnLoad(gameObject);
        SceneManager.LoadScene("1_inicioMenu");
    }
    public RoundData GetCurrentRoundData()
    {
        // Only the first round is used, and allRoundData is set only by LoadGameData, so that must
        // finish first.
        return allRoundData[0];
    }

    public IEnumerator LoadGameData(string materia, string nivel, string gameDataFileName)
    {
        // Example: materia ciencias, nivel 7 and file tema.json give jsonPath plus
        // ciencias/7/tema.json. The fallback uses the same relative path under StreamingAssets.
        string filePath =  jsonPath + materia + "/" + nivel + "/" + gameDataFileName;
        string gameDataLocal = materia + "/" + nivel + "/" + gameDataFileName;

        Debug.Log("gameDataLocal : " + gameDataLocal);
        UnityWebRequest request = UnityWebRequest.Get(filePath);
        yield return request.SendWebRequest();

        // On platforms other than the OSX editor, Android and iPhone, a failed request loads
        // nothing and the scene does not change.
        if(request.isNetworkError || request.isHttpError)
        {
          
            if (Application.platform == RuntimePlatform.OSXEditor){  
                Debug.Log("OSX Editor");
                string fileLocal = Path.Combine(Application.streamingAssetsPath, gameDataLocal);
                if (File.Exists(fileLocal))  {  
                    string result = File.ReadAllText(fileLocal);      
                    GameData loadedData = JsonUtility.FromJson<GameData>(result);

                    allRoundData = loadedData.allRoundData;
                    SceneManager.LoadScene("2_MenuScreen");  
                }else  {  
                    Debug.LogError("No fue posible cargar el ejercicio");  
                }  
            }else if (Application.platform == RuntimePlatform.Android){  
                Debug.Log("Android");
                   
                string fileLocal = Path.Combine(Application.streamingAssetsPath , gameDataLocal);
                WWW reader = new WWW(fileLocal);
                yield return reader;

                string result =  reader.text;
                GameData loadedData = JsonUtility.FromJson<GameData>(result);

                allRoundData = loadedData.allRoundData;
                SceneManager.LoadScene("2_MenuScreen");  
            }else if (Application.platform == RuntimePlatform.IPhonePlayer){  
                Debug.Log("iPhone");
                string fileLocal = Path.Combine(Application.streamingAssetsPath, gameDataLocal);

                 WWW reader = new WWW(fileLocal);
                yield return reader;

                string result =  reader.text;
                GameData loadedData = JsonUtility.FromJson<GameData>(result);

                allRoundData = loadedData.allRoundData;
                SceneManager.LoadScene("2_MenuScreen");
            }
        }
        else
        {
            string result = request.downloadHandler.text;
            GameData loadedData = JsonUtility.FromJson<GameData>(result);

            allRoundData = loadedData.allRoundData;
            SceneManager.LoadScene("2_MenuScreen");
        }
    }
}
