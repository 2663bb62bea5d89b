// Plays the Unity host's part, which can't run here: builds the scenes that the scripts load, with
// the inspector's wiring, runs frames in real time, prints the screen when it changes and clicks
// the button whose number is typed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for the scene files and the player: each builder makes the objects of one scene with
/// the fields and clicks that the inspector would hold.
/// </summary>
public static class Host
{
    /// <summary>
    /// Written by the input thread and read by the frame loop; volatile so the loop sees the write.
    /// </summary>
    static volatile bool inputEnded;

    /// <summary>A clean engine with the scenes registered and the boot scene built.</summary>
    public static void Boot(string contentUrl)
    {
        // Reset clears the scene table too, so the scenes are registered after it; the names must
        // match those given to SceneManager.LoadScene, since Engine.Frame indexes the table with
        // them.
        Engine.Reset();
        Engine.scenes["1_inicioMenu"] = BuildMenu;
        Engine.scenes["2_MenuScreen"] = BuildMenuScreen;
        Engine.scenes["3_Game"] = BuildGame;
        // Made outside any scene builder; a null contentUrl leaves the script's own jsonPath as it
        // is.
        DataController dataController = new GameObject("DataController").AddComponent<DataController>();
        if (contentUrl != null) dataController.jsonPath = contentUrl;
    }

    static void BuildMenu()
    {
        iniMenuController menu = new GameObject("Menu").AddComponent<iniMenuController>();
        // A hidden template under Opciones; being inactive, it and its subtree never appear in
        // Buttons.
        menu.Button_Template = MakeButton("Button_Template", Make("Opciones").transform, null, null, "menuOptionHide");
        menu.Button_Template.SetActive(false);
        // These buttons get a tag and a label but no inspector call.
        MakeButton("Volver a materias", null, null, null, "btBackMat");
        MakeButton("Volver a niveles", null, null, null, "btBackNiv");
        MakeButton("Volver a temas", null, null, null, "btBackTem");
        MakeButton("Salir", null, menu, "quitGame");
    }

    static void BuildMenuScreen()
    {
        MenuScreenController screen = new GameObject("MenuScreen").AddComponent<MenuScreenController>();
        MakeButton("Jugar", null, screen, "StartGame");
        MakeButton("Volver al menú", null, screen, "BacktoMenu");
        MakeButton("Salir", null, screen, "quitGame");
    }

    static void BuildGame()
    {
        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.questionActual = MakeText("Pregunta", null);
        game.questionTotal = MakeText("De", null);
        game.timeRemainingDisplay = MakeText("Tiempo", null);
        game.scoreDisplay = MakeText("Puntos", null, "0");
        game.questionDisplay = Make("Preguntas");
        game.questionText = MakeText("Texto", game.questionDisplay.transform);
        game.answerButtonParent = Make("Respuestas", game.questionDisplay.transform).transform;
        // These panels are not assigned to any controller field here; only their tags set them
        // apart.
        MakeText("Resultado", Make("PanelTrue", null, "panTrue").transform, "¡Correcto!");
        MakeText("Resultado", Make("PanelFalse", null, "panFalse").transform, "Incorrecto");

        // The prefab is inactive, so it is neither listed as a button nor given Start or Update;
        // its call to HandleClick targets its own AnswerButton, and Instantiate points each
        // clone's call at the clone's AnswerButton.
        GameObject prefab = Make("AnswerButton");
        AnswerButton answerButton = prefab.AddComponent<AnswerButton>();
        answerButton.answerText = MakeText("Label", prefab.transform);
        prefab.AddComponent<Button>().onClick.AddPersistentListener(answerButton, "HandleClick");
        prefab.SetActive(false);
        game.answerButtonObjectPool = new GameObject("AnswerButtonPool").AddComponent<SimpleObjectPool>();
        game.answerButtonObjectPool.prefab = prefab;

        game.roundEndDisplay = Make("FinDeRonda");
        MakeText("Fin", game.roundEndDisplay.transform, "Ronda terminada");
        MakeButton("Volver al menú", game.roundEndDisplay.transform, game, "BacktoMenu");
        MakeButton("Salir", game.roundEndDisplay.transform, game, "quitGame");
        game.roundEndDisplay.SetActive(false);
    }

    /// <summary>
    /// A null parent leaves the new object at the root, where it already is.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged")
    {
        var gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.SetParent(parent);
        return gameObject;
    }

    static Text MakeText(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A button labelled by a child Text; a target gets the click as inspector wiring.</summary>
    static GameObject MakeButton(string label, Transform parent, UnityEngine.Object target, string method, string tag = "Untagged")
    {
        // The button object takes its label as its name; the child Text named Label is what
        // Label() reads, since the button itself has no Text.
        GameObject button = Make(label, parent, tag);
        MakeText("Label", button.transform, label);
        Button click = button.AddComponent<Button>();
        if (target != null) click.onClick.AddPersistentListener(target, method);
        return button;
    }

    /// <summary>
    /// GetComponentInChildren gives null for an object that is not active in the hierarchy, so this
    /// suits only the buttons that Buttons returns.
    /// </summary>
    public static string Label(Button button) => button.gameObject.GetComponentInChildren<Text>().text;

    /// <summary>The visible buttons in screen order; screen, when given, gets each visible Text and each button as [n] label.</summary>
    public static List<Button> Buttons(StringBuilder screen = null)
    {
        var buttons = new List<Button>();
        // Roots come in creation order, children in the order they were parented; the list is
        // copied before the walk.
        foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null).ToList())
            Visit(root.transform, buttons, screen);
        return buttons;
    }

    static void Visit(Transform transform, List<Button> buttons, StringBuilder screen)
    {
        GameObject gameObject = transform.gameObject;
        // An inactive object hides its whole subtree.
        if (!gameObject.activeSelf) return;
        Button button = gameObject.GetComponent<Button>();
        if (button != null)
        {
            buttons.Add(button);
            screen?.AppendLine($"[{buttons.Count}] {Label(button)}");
            // A button's children are not visited, so its label is printed only in its [n] line; n
            // counts from 1 to match the typed number.
            return;
        }
        Text text = gameObject.GetComponent<Text>();
        if (text != null) screen?.AppendLine(gameObject.name + ": " + text.text);
        foreach (Transform child in transform.children)
            Visit(child, buttons, screen);
    }

    static void Main()
    {
        Boot(Environment.GetEnvironmentVariable("CONTENT_URL"));
        var typed = new ConcurrentQueue<string>();
        // A background thread, so the process can end while ReadLine still blocks; inputEnded is
        // set when standard input closes.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) typed.Enqueue(line);
            inputEnded = true;
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        string shown = null;
        List<Button> buttons = Buttons();
        // Ends on Application.Quit, or once input has closed and each typed line has been taken,
        // one line a frame.
        while (!Engine.quit && !(inputEnded && typed.IsEmpty))
        {
            // A line that is not a number within 1 to the count of buttons is dropped; with three
            // buttons, 0 or 4 does nothing.
            if (typed.TryDequeue(out string line) && int.TryParse(line, out int n) && n >= 1 && n <= buttons.Count)
                buttons[n - 1].onClick.Invoke();
            // The real time since the last frame, sleep included, is the frame's deltaTime; the
            // clock restarts right after.
            Engine.Frame((float)clock.Elapsed.TotalSeconds);
            clock.Restart();
            var screen = new StringBuilder();
            buttons = Buttons(screen);
            // The screen string includes every button label, so an unchanged screen means the
            // numbers still match what was printed.
            if (screen.ToString() != shown) Console.WriteLine(shown = screen.ToString());
            Thread.Sleep(20);
        }
    }
}
