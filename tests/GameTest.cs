using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Scripts.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install: the host reset (objects, time, prefs), the session's cached
/// progress back to a new profile, a phone's settings, and the start's scene builders.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Host.PrefsPath = Path.Combine(Path.GetTempPath(), "jump-pole-test-prefs.json");
        Host.Reset();
        // The promo servers the code names are not reachable here: a closed port of this machine.
        Host.Redirects.Clear();
        Host.Redirects["https://promo-data.example/"] = Host.Redirects["https://cdn.promo-data.example/"] = "http://127.0.0.1:9/";
        var fresh = new PlayerProgressData();
        foreach (var field in typeof(PlayerProgressData).GetFields())
            field.SetValue(PlayerProgression.GetPlayerProgress(), field.GetValue(fresh));
        Application.platform = RuntimePlatform.Android;
        Application.systemLanguage = SystemLanguage.English;
        Scenes.Register();
    }

    /// <summary>Boots the first scene and steps until the game sub-scene has started.</summary>
    protected static void Launch()
    {
        Host.Boot(typeof(GameStarter).Assembly, "Startup");
        StepUntil(() => SceneManager.GetSceneByBuildIndex(SceneConsts.Game).isLoaded);
        Host.Step(2);
    }

    protected static void StepUntil(Func<bool> done, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !done(); i++) Host.Step();
        Assert.True(done(), "the awaited state never came");
    }

    /// <summary>Steps frames while real HTTP runs, up to 5 real seconds.</summary>
    protected static void AwaitNetwork(Func<bool> done)
    {
        for (var clock = System.Diagnostics.Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 5000; Thread.Sleep(2)) Host.Step();
        Assert.True(done(), "the network answer never came");
    }

    protected static PlayerProgressData Progress => PlayerProgression.GetPlayerProgress();
    protected static PlayerProgressData Saved => PlayerProgression.GetPlayerProgress(false);
    protected static Transform Ui(string path) => Scenes.GameUi.transform.Find(path);
    protected static string Text(string path) => Text(Scenes.GameUi.transform, path);
    protected static string Text(Transform root, string path) => root.Find(path).GetComponent<TextAdapter>().text;

    /// <summary>The analytics events in the queue, decoded from base64 JSON.</summary>
    protected static List<JObject> Events() => Scenes.Queue.Messages.Select(Decode).ToList();

    protected static JObject Decode(string base64) => JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));

    protected static List<JObject> Named(string name) => Events().Where(e => (string)e["event"] == name).ToList();

    /// <summary>A local HTTP server on a free port: serves the given files, 404 otherwise, and keeps each POST.</summary>
    protected sealed class Server : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly string Url;
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<(string Path, byte[] Body)> Posts = new List<(string, byte[])>();
        /// <summary>Requests answered so far.</summary>
        public int Answered;

        public Server()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var path = context.Request.Url.AbsolutePath;
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                if (context.Request.HttpMethod == "POST")
                    lock (Posts) Posts.Add((path, body.ToArray()));
                context.Response.StatusCode = Files.TryGetValue(path, out var file) || context.Request.HttpMethod == "POST" ? 200 : 404;
                if (file != null) await context.Response.OutputStream.WriteAsync(file);
                context.Response.Close();
                Interlocked.Increment(ref Answered);
            }
        }

        public void Dispose() => _listener.Close();
    }
}
