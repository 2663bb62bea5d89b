// Stand-in for the Unity engine: logging, maths, waits, JSON and the web and file requests.
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Writes to the standard error, so that the host's screen stays on the standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>An int from min, inclusive, to max, exclusive.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 one => new Vector3 { x = 1, y = 1, z = 1 };
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation
    {
        internal Task task;
        public bool isDone => task.IsCompleted;
    }

    /// <summary>Reads the local file that it names.</summary>
    public class WWW
    {
        public string text { get; }
        public WWW(string url) => text = File.ReadAllText(url);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Fills the public fields of a new T; fields that the text lacks keep their defaults.</summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>A real HTTP GET with a short timeout.</summary>
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        string url;
        /// <summary>No answer came.</summary>
        public bool isNetworkError { get; private set; }
        /// <summary>The answer's status is 4xx or 5xx.</summary>
        public bool isHttpError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url);
                isHttpError = (int)response.StatusCode >= 400;
                downloadHandler.text = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                isNetworkError = true;
            }
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
