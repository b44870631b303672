using System;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Game.Scripts.Logic;
using Assets.HyperPromo.Scripts;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: a phone as Unity would run the game, one headless round, then quit.
Host.PrefsPath = Path.Combine(Path.GetTempPath(), "jump-pole-example-prefs.json");
File.Delete(Host.PrefsPath);
Application.platform = RuntimePlatform.Android;
Application.systemLanguage = args.Contains("--cn") ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
// The promo servers the code names can't be reached here: a setting points them at their replacement, a folder beside the start.
Host.Redirects["https://promo-data.example/"] = Host.Redirects["https://cdn.promo-data.example/"] = "file://" + AppContext.BaseDirectory + "PromoServer/";
SystemInfo.deviceUniqueIdentifier = "5f2c9a41d7e3b806";
SystemInfo.operatingSystem = "Android OS 10 / API-29";
SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[host] scene loaded: {scene.name} ({mode})");
Scenes.DebugMode = args.Contains("--debug");
Scenes.Register();
Host.Boot(typeof(GameStarter).Assembly, "Startup");

void StepUntil(Func<bool> done, int maxFrames)
{
    for (int i = 0; i < maxFrames && !done(); i++) Host.Step();
}

StepUntil(() => SceneManager.GetSceneByBuildIndex(SceneConsts.Game).isLoaded, 300);
Host.StepSeconds(1.5f);
Console.WriteLine($"[host] texts: {LocalizationManager.instance.CurrentLanguage}, segments: {UnityEngine.Object.FindObjectsOfType<Segment>().Length}");
// The Game scene's promo Debugger asks for a promo as it starts.
var promo = HyperPromoPopup.instance;
Console.WriteLine(promo != null && promo.gameObject.activeSelf
    ? $"[host] promo shows: {PlayerPrefs.GetString("last_promo_uuid")} {promo.transform.Find("Popup/Text").GetComponent<TMPro.TextMeshProUGUI>().text}" : "[host] no promo shows");

// A drag to the right turns the pole past 12 degrees: the lobby hides and the ball starts.
Console.WriteLine("[host] touch drag");
Scenes.Drag(200);

// The physics engine's part: as the falling ball passes a higher bumper row, it hits that bumper.
var ball = Player.instance;
float lastRow = 0, lastY = ball.transform.position.y;
for (int bumps = 0, frame = 0; bumps < 4 && frame < 900 && !ball.isDead; frame++)
{
    Host.Step();
    var y = ball.transform.position.y;
    bool falling = y < lastY;
    lastY = y;
    var bumper = falling ? UnityEngine.Object.FindObjectsOfType<Collider>()
        .FirstOrDefault(c => c.CompareTag("Bumper") && c.transform.position.y > lastRow && c.transform.position.y < y && y - c.transform.position.y < 2) : null;
    if (bumper == null) continue;
    lastRow = bumper.transform.position.y;
    Console.WriteLine($"[host] ball at {y:0.0} hits the bumper at {lastRow:0}");
    Host.Collide(ball.gameObject, bumper.gameObject, bumper.transform.position + Vector3.down * 1.5f, Vector3.down * 10);
    bumps++;
}

// No more bumpers: the ball falls below the camera, the continue offer counts down, then game over.
StepUntil(() => UnityEngine.Object.FindObjectOfType<ContinueScreen>() != null, 600);
Console.WriteLine($"[host] continue offer shows (the ball fell to y {ball.transform.position.y:0.0})");
StepUntil(() => UnityEngine.Object.FindObjectOfType<GameOverScreen>() != null, 600);
var over = Scenes.GameUi.transform.Find("Game Over");
Console.WriteLine($"[host] game over: score {over.Find("Score").GetComponent<TextAdapter>().text}, high score {over.Find("High Score").GetComponent<TextAdapter>().text}");
Host.Step(30);
Application.Quit();

Console.WriteLine("[host] analytics events in the SQS queue:");
foreach (var message in Scenes.Queue.Messages)
    Console.WriteLine(Encoding.UTF8.GetString(Convert.FromBase64String(message)));
Console.WriteLine($"[host] script exceptions: {Host.Exceptions.Count}");
