/*
 * Builds a three-level menu of subjects, levels and topics from a MenuData read as JSON, then
 * starts loading the chosen topic's game file. loadMenuFile gets the menu and calls loadMaterias.
 * Subject buttons call loadNiveles, level buttons call loadTemas, and topic buttons call goGame,
 * which turns the topic title into a file name and starts DataController.LoadGameData. Each option
 * is a clone of Button_Template under the template's parent, and each step destroys the active
 * objects tagged menuOptionHide before drawing new ones. The three lists only grow when a level is
 * drawn, so the back handlers clear them before redrawing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class iniMenuController : MonoBehaviour
{
    /// <summary>
    /// MatList holds display names taken from the nom_ fields, while NivList and TemList hold the
    /// raw split entries.
    /// </summary>
    List<string> MatList = new List<string>();
    List<string> NivList = new List<string>();
    List<string> TemList = new List<string>();
    /// <summary>
    /// This field keeps its empty instance. loadMenuFile parses into locals and passes those
    /// through the button listeners.
    /// </summary>
    MenuData menuData = new MenuData();
    private DataController dataController;

    private GameObject btBackMat;
    private GameObject btBackNiv;
    private GameObject btBackTem;

    public GameObject Button_Template;
    /// <summary>
    /// Lowercase subject key set by loadTemas. Topic buttons read it when clicked, so they get the
    /// value from the latest loadTemas call.
    /// </summary>
    private string matConvert;

    public Text seleccionTx;
    void Start() {
        dataController = FindObjectOfType<DataController>();

        //load buttons
        btBackMat = GameObject.FindGameObjectWithTag("btBackMat");
        btBackNiv = GameObject.FindGameObjectWithTag("btBackNiv");
        btBackTem = GameObject.FindGameObjectWithTag("btBackTem");

        // The back buttons are found while still active, since tag lookup skips inactive objects,
        // and stay hidden until a deeper level is shown.
        btBackMat.gameObject.SetActive(false);
        btBackNiv.gameObject.SetActive(false);
        btBackTem.gameObject.SetActive(false);

        StartCoroutine(loadMenuFile());  
    }

    /// <summary>
    /// Tries the server copy first. On a network or HTTP error it reads the copy in
    /// StreamingAssets. Android needs a WWW request because File cannot read inside the APK. On iOS
    /// streamingAssetsPath already ends in Raw. On other platforms a failed request leaves the menu
    /// empty.
    /// </summary>
    public IEnumerator loadMenuFile()
    {
        string menuDataFileName = "menu.json";
        // menu.json sits directly under jsonPath, unlike game files, which sit under subject and
        // level folders.
        string menuPath = dataController.jsonPath + menuDataFileName;
        UnityWebRequest request = UnityWebRequest.Get(menuPath);
        yield return request.SendWebRequest();

        if(request.isNetworkError || request.isHttpError)
        {
            string jsonMenu;
            if (Application.platform == RuntimePlatform.OSXEditor){  
                Debug.Log("OSX Editor");
                string filePath = Path.Combine(Application.streamingAssetsPath, menuDataFileName);
                if (File.Exists(filePath))  {  
                    jsonMenu = File.ReadAllText(filePath);      
                    MenuData menuData = JsonUtility.FromJson<MenuData>(jsonMenu);

                    // The subjects back button gets its single listener here. It captures the
                    // parsed data, because BackButtonMat needs it to redraw the subjects.
                    btBackMat.GetComponent<Button>().onClick.AddListener(() => BackButtonMat(menuData));
                    loadMaterias(menuData);
                    
                }else  {  
                    Debug.LogError("No fue posible cargar el menú");  
                }  
            }else if (Application.platform == RuntimePlatform.Android){  
                Debug.Log("Android");
                   
                string filePath = Path.Combine(Application.streamingAssetsPath , menuDataFileName);
                WWW reader = new WWW(filePath);
                yield return reader;

                jsonMenu = reader.text;
                MenuData menuData = JsonUtility.FromJson<MenuData>(jsonMenu);

                btBackMat.GetComponent<Button>().onClick.AddListener(() => BackButtonMat(menuData));
                loadMaterias(menuData);
            }else if (Application.platform == RuntimePlatform.IPhonePlayer){  
                Debug.Log("iPhone");
                string filePath = Path.Combine(Application.streamingAssetsPath, menuDataFileName);

                WWW reader = new WWW(filePath);
                yield return reader;

                jsonMenu = reader.text;
                MenuData menuData = JsonUtility.FromJson<MenuData>(jsonMenu);

                btBackMat.GetComponent<Button>().onClick.AddListener(() => BackButtonMat(menuData));
                loadMaterias(menuData);
            }
        }
        else
        {
            string jsonMenu = request.downloadHandler.text;
            MenuData menuData = JsonUtility.FromJson<MenuData>(jsonMenu);

            btBackMat.GetComponent<Button>().onClick.AddListener(() => BackButtonMat(menuData));
            loadMaterias(menuData);

            // The downloaded text overwrites the StreamingAssets copy, which the error branch
            // reads on later runs.
            string savePath = Path.Combine(Application.streamingAssetsPath, menuDataFileName);
            File.WriteAllText(savePath, jsonMenu);
        }  
    }

    public void loadMaterias(MenuData menuData)
    {
        string materias = menuData.materias;

        // materias is a dot-separated list of keys: ciencias.fisica gives two entries, mapped to
        // nom_ciencias and nom_fisica. A key not in the switch adds an empty label, which shows as
        // a button with no text.
        string [] materiasList = materias.Split('.');
        foreach (string mat in materiasList) {
            string nomMateria = string.Empty;
            switch (mat){
                case "ciencias":
                    nomMateria = menuData.nom_ciencias;
                    break;
                case "sociales":
                    nomMateria = menuData.nom_sociales;
                    break;
                case "espanol":
                    nomMateria = menuData.nom_espanol;
                    break;
                case "matematica":
                    nomMateria = menuData.nom_matematica;
                    break;
                case "civica":
                    nomMateria = menuData.nom_civica;
                    break;
                case "biologia":
                    nomMateria = menuData.nom_biologia;
                    break;
                case "fisica":
                    nomMateria = menuData.nom_fisica;
                    break;
                case "quimica":
                    nomMateria = menuData.nom_quimica;
                    break;
            }
            MatList.Add(nomMateria);
        }

        //mostrar materias
        foreach (string str in MatList) {
            GameObject button = Instantiate(Button_Template);
            button.SetActive(true);
            button.transform.SetParent(Button_Template.transform.parent);
            button.transform.localScale = Vector3.one;
            button.GetComponentInChildren<Text>().text = str;
            // Each foreach iteration has its own str, so each button passes its own label.
            // loadNiveles receives the display name, not the key.
            button.GetComponent<Button>().onClick.AddListener(() => loadNiveles(str, menuData));
        }
    }

    public void loadNiveles(string materia, MenuData menuData)
    {
        //mostrar botón atrás materias y niveles
        btBackMat.gameObject.SetActive(true);

        GameObject[] oldOptions = GameObject.FindGameObjectsWithTag("menuOptionHide");

        foreach(GameObject opt in oldOptions)
        {
            Destroy(opt);
        }

        string nivels = string.Empty;

        if(materia != null)
        {
            // The keys are display names, so the nom_ values in the menu JSON must match these
            // strings exactly. Otherwise TryGetValue fails and nivels stays empty, and Split
            // yields one empty entry: a single button labelled with the subject and a space.
            Dictionary<string,int> materias = new Dictionary<string, int>(8){
                {"Ciencias", 0},
                {"Estudios Sociales", 1},{"Español", 2},{"Matemática", 3},{"Cívica", 4},
                {"Biología", 5}, {"Física", 6},{"Química", 7}};

            if(materias.TryGetValue(materia, out int value)){
                switch (value){
                    case 0:
                        nivels = menuData.nivel_ciencias;
                        break;
                    case 1:
                        nivels = menuData.nivel_sociales;
                        break;
                    case 2:
                        nivels = menuData.nivel_espanol;
                        break;
                    case 3:
                        nivels = menuData.nivel_matematica;
                        break;
                    case 4:
                        nivels = menuData.nivel_civica;
                        break;
                    case 5:
                        nivels = menuData.nivel_biologia;
                        break;
                    case 6:
                        nivels = menuData.nivel_fisica;
                        break;
                    case 7:
                        nivels = menuData.nivel_quimica;
                        break;
                }
             }
        }

        // Example: nivel_ciencias 7.8.9 gives three buttons, labelled Ciencias 7, Ciencias 8 and
        // Ciencias 9.
        string [] nivList = nivels.Split('.');
        foreach (string val in nivList)
        {
            NivList.Add(val);
        }

        //mostrar niveles por materia
        foreach (string strNiv in NivList) {
            GameObject button = Instantiate(Button_Template);
            button.SetActive(true);
            button.transform.SetParent(Button_Template.transform.parent);
            button.transform.localScale = Vector3.one;
            button.GetComponentInChildren<Text>().text = materia + " " + strNiv;
            // The listener captures the display name and the raw level, which loadTemas matches
            // against its switch cases.
            button.GetComponent<Button>().onClick.AddListener(() => loadTemas(materia, strNiv, menuData));
        }

        //boton para regresar
        btBackNiv.GetComponent<Button>().onClick.RemoveAllListeners();
        // Listeners are removed first so only one remains, bound to the subject now shown, and
        // going back redraws the right levels.
        btBackNiv.GetComponent<Button>().onClick.AddListener(() => BackButtonNiv(materia, menuData));
        
    }

    public void loadTemas(string materia, string nivel, MenuData menuData)
    {
        // From topics the way back is to levels, so the subject back button is hidden and the
        // level one shown.
        btBackMat.gameObject.SetActive(false);
        //mostrar botón
        btBackNiv.gameObject.SetActive(true);

        GameObject[] oldOptions = GameObject.FindGameObjectsWithTag("menuOptionHide");

        foreach(GameObject opt in oldOptions)
        {
            Destroy(opt);
        }
        string temas = string.Empty;

        // Ciencias through Cívica accept levels 7 to 9, and Biología, Física and Química accept 10
        // and 11. Any other pair leaves temas empty, which draws one blank topic button.
        switch (materia){
            case "Ciencias":
                if(nivel == "7"){
                    temas = menuData.ciencias7;
                }else if (nivel == "8"){
                    temas = menuData.ciencias8;
                }else if (nivel == "9"){
                    temas = menuData.ciencias9;
                }
                break;
            case "Estudios Sociales":
                if(nivel == "7"){
                    temas = menuData.sociales7;
                }else if (nivel == "8"){
                    temas = menuData.sociales8;
                }else if (nivel == "9"){
                    temas = menuData.sociales9;
                }
                break;
            case "Español":
                if(nivel == "7"){
                    temas = menuData.espanol7;
                }else if (nivel == "8"){
                    temas = menuData.espanol8;
                }else if (nivel == "9"){
                    temas = menuData.espanol9;
                }
                break;
            case "Matemática":
                if(nivel == "7"){
                    temas = menuData.matematica7;
                }else if (nivel == "8"){
                    temas = menuData.matematica8;
                }else if (nivel == "9"){
                    temas = menuData.matematica9;
                }
                break;
            case "Cívica":
                if(nivel == "7"){
                    temas = menuData.civica7;
                }else if (nivel == "8"){
                    temas = menuData.civica8;
                }else if (nivel == "9"){
                    temas = menuData.civica9;
                }
                break;
            case "Biología":
                if(nivel == "10"){
                    temas = menuData.biologia10;
                }else if (nivel == "11"){
                    temas = menuData.biologia11;
                }
                break;
            case "Física":
                if(nivel == "10"){
                    temas = menuData.fisica10;
                }else if (nivel == "11"){
                    temas = menuData.fisica11;
                }
                break;
            case "Química":
                if(nivel == "10"){
                    temas = menuData.quimica10;
                }else if (nivel == "11"){
                    temas = menuData.quimica11;
                }
                break;
        }

        // Topic titles are split on dots, so a title cannot itself contain a dot.
        string [] temList = temas.Split('.');
        foreach (string str in temList) {
            TemList.Add(str);
        }

        // Maps the display name back to the lowercase key that LoadGameData uses as a folder name.
        // An unmatched name leaves the previous matConvert in place.
        switch (materia){
            case "Ciencias":
                matConvert = "ciencias";
                break;
            case "Estudios Sociales":
                matConvert = "sociales";
                break;
            case "Español":
                matConvert = "espanol";
                break;
            case "Matemática":
                matConvert = "matematica";
                break;
            case "Cívica":
                matConvert = "civica";
                break;
            case "Biología":
                matConvert = "biologia";
                break;
            case "Física":
                matConvert = "fisica";
                break;
            case "Química":
                matConvert = "quimica";
                break;
        }

        //mostrar temas por materia
        foreach (string strTem in TemList) {
            GameObject button = Instantiate(Button_Template);
            button.SetActive(true);
            button.transform.SetParent(Button_Template.transform.parent);
            button.transform.localScale = Vector3.one;
            button.GetComponentInChildren<Text>().text = strTem;
            button.GetComponent<Button>().onClick.AddListener(() => goGame(matConvert, nivel, strTem));
        }
    }

    /// <summary>
    /// MatList is cleared because loadMaterias appends to it. Without the clear, every subject
    /// would be drawn twice.
    /// </summary>
    public void BackButtonMat(MenuData menuData)
    {
        //ocultar botón
        btBackMat.gameObject.SetActive(false);

        GameObject[] oldOptions = GameObject.FindGameObjectsWithTag("menuOptionHide");

        foreach(GameObject opt in oldOptions)
        {
            Destroy(opt);
        }
        MatList.Clear();
        NivList.Clear();
        loadMaterias(menuData);
    }

    /// <summary>
    /// Called from the topics view. It clears NivList and TemList, then redraws the levels of
    /// matNivel from menuData.
    /// </summary>
    public void BackButtonNiv(string matNivel, MenuData menuData)
    {
        //ocultar botón
        btBackNiv.gameObject.SetActive(false);

        GameObject[] oldOptions = GameObject.FindGameObjectsWithTag("menuOptionHide");

        foreach(GameObject opt in oldOptions)
        {
            Destroy(opt);
        }
        NivList.Clear();
        TemList.Clear();
        loadNiveles(matNivel, menuData); 
    }

    public void goGame(string materia, string nivel, string goFile)
    {
        // Example: ¿Qué es la Célula? becomes Qué_es_la_Célula after the space and punctuation
        // steps, qué_es_la_célula after ToLower, and que_es_la_celula.json at the end. ToLower
        // runs before the accent replacements so uppercase accented letters are caught too.
        goFile = goFile.Replace(" ", "_");
        goFile = goFile.Replace(",", string.Empty);
        goFile = goFile.Replace(":", string.Empty);
        goFile = goFile.Replace(";", string.Empty);
        goFile = goFile.Replace("¿", string.Empty);
        goFile = goFile.Replace("?", string.Empty);
        goFile = goFile.ToLower();
        goFile = goFile.Replace("á", "a");
        goFile = goFile.Replace("é", "e");
        goFile = goFile.Replace("í", "i");
        goFile = goFile.Replace("ó", "o");
        goFile = goFile.Replace("ú", "u");
        goFile = goFile.Replace("ä", "a");
        goFile = goFile.Replace("ë", "e");
        goFile = goFile.Replace("ï", "i");
        goFile = goFile.Replace("ö", "o");
        goFile = goFile.Replace("ü", "u");
        goFile = goFile.Replace("ñ", "n");
        goFile = goFile + ".json";

        // materia is the lowercase key from matConvert and nivel the raw level, e.g. ciencias, 7,
        // que_es_la_celula.json.
        StartCoroutine(dataController.LoadGameData(materia,nivel,goFile));
    }
    public void quitGame()
    {
        Application.Quit();
    }
}
