/*
 * Runs the scenes that Host builds through Engine.Frame, getting content either from a local
 * HttpListener over a folder or from nowhere (a closed port), with a StreamingAssets copy in a
 * temporary folder as the other source. Each test boots, waits with Frames until a label shows,
 * clicks buttons by label and checks labels, controller fields, Engine.quit or the captured error
 * output. Host.Boot resets the static engine, so each test must boot before it touches any object.
 * Standard error is sent to a StringWriter, which Debug writes to, so the tests can check what the
 * scripts logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the example's scenes through the engine's frame call and clicks buttons by their labels.
/// The engine is static: the tests of this class run one at a time, each from a clean engine.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// The StreamingAssets folder beside the test binary: tests copy it into the temporary folder
    /// or serve it.
    /// </summary>
    static readonly string Assets = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    /// <summary>
    /// Expected labels in the order that Host.Buttons lists them.
    /// </summary>
    static readonly string[] Subjects = { "Ciencias", "Física", "Salir" };
    static readonly string[] Levels = { "Ciencias 7", "Ciencias 8", "Volver a materias", "Salir" };
    static readonly string[] Topics = { "¿Qué es la Célula?", "Los Planetas", "Volver a niveles", "Salir" };
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
    /// deletes it.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Debug writes to Console.Error when it is called, so the log sees every message from this
    /// point on.
    /// </summary>
    public GameTests() => Console.SetError(log);

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>Boots with the server at url (a closed port when null) and the StreamingAssets copy in folder/copyTo (none when null).</summary>
    void Boot(string url = null, RuntimePlatform platform = RuntimePlatform.OSXEditor, string copyTo = "")
    {
        // An empty copyTo copies the files straight into folder, and "Raw" copies them into
        // folder/Raw.
        if (copyTo != null)
            foreach (string file in Directory.GetFiles(Assets, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(folder, copyTo, Path.GetRelativePath(Assets, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        // FreePort gives a port that nothing listens on once it returns, so requests to it fail as
        // network errors.
        Host.Boot(url ?? $"http://127.0.0.1:{FreePort()}/");
        // Set after Host.Boot because Engine.Reset overwrites the platform and the path from
        // environment settings.
        Application.platform = platform;
        Application.streamingAssetsPath = folder;
    }

    static int FreePort()
    {
        // Port 0 lets the system choose a free port, which stopping the listener releases again.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>The content server: serves the files under root, 404 for the rest.</summary>
    static HttpListener Serve(string root, out string url)
    {
        url = $"http://127.0.0.1:{FreePort()}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                // The path is unescaped so that accented file names match, and the leading slash
                // is trimmed so that Path.Combine keeps root.
                string file = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                // An existing file is answered with the default status 200.
                if (File.Exists(file)) context.Response.OutputStream.Write(File.ReadAllBytes(file));
                else context.Response.StatusCode = 404;
                context.Response.Close();
            }
        });
        return listener;
    }

    /// <summary>Runs short frames until done, for at most the given real seconds; says whether done came.</summary>
    static bool Frames(Func<bool> done, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Done is checked before each frame, so this returns true at once without running a frame
        // if done already holds; the real sleep gives background downloads time to finish.
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Frame(0.02f);
            Thread.Sleep(5);
        }
        return true;
    }

    static string[] Labels() => Host.Buttons().Select(Host.Label).ToArray();

    /// <summary>Clicks the button, runs a frame and says how many objects the click made.</summary>
    static int Click(string label)
    {
        // The count is taken before the frame, so it holds only objects made synchronously by the
        // click handlers, not those of a scene load that the frame then performs.
        int before = Engine.objects.Count;
        Host.Buttons().Single(b => Host.Label(b) == label).onClick.Invoke();
        int made = Engine.objects.Count - before;
        Engine.Frame(0);
        return made;
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    static void OpenTopic(string topic = "¿Qué es la Célula?")
    {
        // The menu buttons show only after content loads, so this waits, and again waits for the
        // menu screen after the topic is picked.
        Assert.True(Frames(() => Labels().Contains("Ciencias")));
        Click("Ciencias");
        Click("Ciencias 7");
        Click(topic);
        Assert.True(Frames(() => Labels().Contains("Jugar")));
    }

    static GameController StartRound()
    {
        OpenTopic();
        Click("Jugar");
        // Before the game scene exists, Find gives null, the lifted comparison of a null length
        // with 0 is false, and the wait goes on.
        Assert.True(Frames(() => Find<GameController>()?.questionText.text.Length > 0));
        return Find<GameController>();
    }

    /// <summary>The text of a right or a wrong answer to the question shown.</summary>
    static string Answer(bool right)
    {
        string shown = Find<GameController>().questionText.text;
        // Single needs question texts to be unique within the round, and First needs at least one
        // answer with the wanted flag.
        QuestionData question = Find<DataController>().GetCurrentRoundData().questions.Single(q => q.questionText == shown);
        return question.answers.First(a => a.isCorrect == right).answerText;
    }

    /// <summary>Answers each question right, two seconds apart, until the round ends; gives the questions asked.</summary>
    static List<string> AnswerRightToTheEnd(GameController game)
    {
        var asked = new List<string>();
        // Each Click already runs Frame(0); the extra two game seconds let the next question or
        // the round end appear.
        while (game.questionDisplay.activeSelf)
        {
            asked.Add(game.questionText.text);
            Click(Answer(true));
            Engine.Frame(2);
        }
        return asked;
    }

    [Fact]
    public void Start_KeepsTheDataControllerAndOpensTheMenu()
    {
        Boot();
        DataController dataController = Find<DataController>();
        // One frame runs Start, and the same DataController must still be found afterwards.
        Engine.Frame(0);
        Assert.Same(dataController, Find<DataController>());
        Assert.NotNull(Find<iniMenuController>());
    }

    [Fact]
    public void Server_GivesTheMenuWhichIsSaved_AndTheQuestionFile()
    {
        using HttpListener server = Serve(Assets, out string url);
        // No local copy, so the menu can only come from the server, and the check below shows that
        // it was saved into folder.
        Boot(url, copyTo: null);
        OpenTopic();
        Assert.Equal("¿Qué es la Célula?", Find<DataController>().GetCurrentRoundData().name);
        Assert.Equal(File.ReadAllText(Path.Combine(Assets, "menu.json")), File.ReadAllText(Path.Combine(folder, "menu.json")));
    }

    [Fact]
    public void Browse_SubjectsThenLevelsThenTopics()
    {
        Boot();
        Assert.True(Frames(() => Labels().Contains("Ciencias")));
        Assert.Equal(Subjects, Labels());
        Click("Ciencias");
        Assert.Equal(Levels, Labels());
        Click("Ciencias 7");
        Assert.Equal(Topics, Labels());
    }

    [Fact]
    public void Back_ReturnsOneStepWithNoButtonTwice()
    {
        Boot();
        Assert.True(Frames(() => Labels().Contains("Ciencias")));
        var levelsMade = new List<int>();
        for (int i = 0; i < 2; i++)
        {
            Click("Ciencias");
            Click("Ciencias 7");
            // Records how many objects the back click made, so both rounds can be compared.
            levelsMade.Add(Click("Volver a niveles"));
            Assert.Equal(Levels, Labels());
            Click("Volver a materias");
            Assert.Equal(Subjects, Labels());
        }
        Click("Física");
        Click("Física 10");
        Click("Volver a niveles");
        Assert.Equal(new[] { "Física 10", "Volver a materias", "Salir" }, Labels());
        // Each back click builds the level list once.
        Assert.Single(levelsMade.Distinct());
    }

    [Fact]
    public void PickTopic_OpensTheMenuScreenWithItsRound()
    {
        Boot();
        OpenTopic("Los Planetas");
        Assert.Equal("Los Planetas", Find<DataController>().GetCurrentRoundData().name);
        Assert.Equal(new[] { "Jugar", "Volver al menú", "Salir" }, Labels());
    }

    [Fact]
    public void MenuScreen_GoesBackQuitsAndPlays()
    {
        Boot();
        OpenTopic();
        Click("Volver al menú");
        Assert.True(Frames(() => Labels().SequenceEqual(Subjects)));
        OpenTopic();
        Click("Salir");
        // Quit only sets the flag; the test keeps running frames, so Jugar still works afterwards.
        Assert.True(Engine.quit);
        Click("Jugar");
        Assert.True(Frames(() => Find<GameController>() != null));
    }

    [Fact]
    public void Round_ScoresEachAnswerAfterTwoSecondsAndEnds()
    {
        Boot();
        GameController game = StartRound();
        // First question of four, with the timer at sixty.
        Assert.Equal(("1", "4", "60"), (game.questionActual.text, game.questionTotal.text, game.timeRemainingDisplay.text));
        Click(Answer(false));
        Assert.True(game.panF.activeSelf);
        // One second after a wrong answer the same question is still shown; after the second
        // second it moves on with the score still 0.
        Engine.Frame(1);
        Assert.Equal("1", game.questionActual.text);
        Engine.Frame(1);
        Assert.Equal(("2", "0", false), (game.questionActual.text, game.scoreDisplay.text, game.panF.activeSelf));
        Click(Answer(true));
        Assert.True(game.panT.activeSelf);
        Engine.Frame(2);
        Assert.Equal(("10", false), (game.scoreDisplay.text, game.panT.activeSelf));
        AnswerRightToTheEnd(game);
        Assert.Equal(new[] { "Volver al menú", "Salir" }, Labels());
        Click("Salir");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void Round_AsksEveryQuestionOfTheFileOnce()
    {
        Boot();
        // A faulty draw leaves a question out of about one round in six; thirty rounds show it.
        for (int round = 0; round < 30; round++)
        {
            List<string> asked = AnswerRightToTheEnd(StartRound());
            var questions = Find<DataController>().GetCurrentRoundData().questions.Select(q => q.questionText);
            // Sorting makes the comparison ignore the order of asking, while a repeated or missing
            // question still breaks equality.
            Assert.Equal(questions.Order(), asked.Order());
            Click("Volver al menú");
        }
    }

    [Fact]
    public void Quit_FromTheMenu()
    {
        Boot();
        Assert.True(Frames(() => Labels().Contains("Ciencias")));
        Click("Salir");
        Assert.True(Engine.quit);
    }

    [Theory]
    [InlineData(RuntimePlatform.OSXEditor, "", true)]
    [InlineData(RuntimePlatform.Android, "", true)]
    [InlineData(RuntimePlatform.IPhonePlayer, "", true)]
    [InlineData(RuntimePlatform.OSXEditor, "Raw", false)]
    [InlineData(RuntimePlatform.LinuxPlayer, "", false)]
    public void NoServer_StreamingAssetsCopyByPlatform(RuntimePlatform platform, string copyTo, bool read)
    {
        Boot(platform: platform, copyTo: copyTo);
        // Waits at most one second: the copy must be read at the folder root on OSXEditor, Android
        // and IPhonePlayer, and is not read from Raw on OSXEditor or from the root on LinuxPlayer.
        Assert.Equal(read, Frames(() => Labels().Contains("Ciencias"), 1));
        if (read) OpenTopic();
        else Assert.Equal(new[] { "Salir" }, Labels());
        // The load failure is logged only in the OSXEditor case that finds nothing.
        Assert.Equal(platform == RuntimePlatform.OSXEditor && !read, log.ToString().Contains("No fue posible cargar el menú"));
    }

    [Fact]
    public void MissingQuestionFile_IsLoggedAndTheMenuStays()
    {
        using HttpListener server = Serve(folder, out string url);
        Boot(url);
        // Deleted after Boot copied it; since the server serves folder, the request for this topic
        // gets 404.
        File.Delete(Path.Combine(folder, "ciencias", "7", "los_planetas.json"));
        Assert.True(Frames(() => Labels().Contains("Ciencias")));
        Click("Ciencias");
        Click("Ciencias 7");
        Click("Los Planetas");
        Assert.True(Frames(() => log.ToString().Contains("No fue posible cargar el ejercicio")));
        // One more frame, so that any pending scene load would already have happened before the
        // topic list is checked.
        Engine.Frame(0);
        Assert.Equal(Topics, Labels());
    }

    [Fact]
    public void Round_EndsWhenTheTimeRunsOut()
    {
        Boot();
        GameController game = StartRound();
        // Sixty game seconds in one frame, the whole time shown at the start.
        Engine.Frame(60);
        Assert.Equal((false, true), (game.questionDisplay.activeSelf, game.roundEndDisplay.activeSelf));
    }

    [Fact]
    public void Pool_ReusesAnswerButtonsWhoseCountdownStops_AndDestroysForeignObjects()
    {
        Boot();
        GameController game = StartRound();
        var first = game.answerButtonParent.children.ToList();
        Click(Answer(true));
        Engine.Frame(2);
        var second = game.answerButtonParent.children.ToList();
        // The equality holds only when every button of the smaller list appears in both lists.
        Assert.Equal(Math.Min(first.Count, second.Count), first.Intersect(second).Count());
        // Two more seconds must not advance past question two, so no countdown left on a reused
        // button fires again.
        Engine.Frame(2);
        Assert.Equal(("2", "10", true), (game.questionActual.text, game.scoreDisplay.text, game.questionDisplay.activeSelf));

        var foreign = new GameObject("Foreign");
        // An object that did not come from the pool is handed back to it and must be gone after
        // the next frame.
        game.answerButtonObjectPool.ReturnObject(foreign);
        Engine.Frame(0);
        Assert.DoesNotContain(foreign, Engine.objects);
    }
}
