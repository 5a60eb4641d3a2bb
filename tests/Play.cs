using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes and plays them with the example's own commands.</summary>
static class Play
{
    static readonly string shipped = Application.streamingAssetsPath;
    public static StringWriter Log;

    /// <summary>Loads a scene, with GameDatas.json as shipped or with some values changed.</summary>
    public static void Start(string scene = "MainMenu", params (string key, double value)[] data)
    {
        Application.streamingAssetsPath = shipped;
        if (data.Length > 0)
        {
            var json = JsonNode.Parse(File.ReadAllText(Path.Combine(shipped, "GameDatas.json")));
            foreach (var (key, value) in data) json[key] = value;
            Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "GameDatas.json"), json.ToJsonString());
        }
        Log = new StringWriter();
        Host.Out = Log;
        Scenes.Register();
        Host.Start(scene);
        Do("seed 1", "wait 0.05");
    }

    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Program.Do(c);
    }

    public static string Scene => SceneManager.GetActiveScene().name;
    public static GameObject Obj(string name) => Host.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    public static GameObject Child(Component parent, string name) =>
        Host.Objects.First(g => g.name == name && g.transform.parent == parent.transform);
    public static T[] All<T>() => Object.FindObjectsByType<T>(FindObjectsSortMode.None);
    public static float Life => Obj("LifeSlider").GetComponent<UnityEngine.UI.Slider>().value;

    /// <summary>Moves the pointer onto a world point of the Main scene's camera view.</summary>
    public static void Aim(Vector3 world)
    {
        var cam = Camera.main.transform.position;
        Do($"mouse {(world.x - cam.x) * 108 + 960} {(world.y - cam.y) * 108 + 540}");
    }

    public static void Section(bool left) => Do(left ? "mouse 50 540" : "mouse 1870 540", "wait 1");

    /// <summary>In the left section, sucks up the cup bubble of that colour.</summary>
    public static Bubble Pick(Bubble.Color color)
    {
        var bubble = All<Bubble>().First(b => b.envState == Bubble.EnvState.Cup && b.color == color);
        Aim(bubble.transform.position);
        Do("wait 2", "down", "wait 0.05", "up", "wait 0.3");
        return bubble;
    }

    /// <summary>In the right section, fires the top bubble at a world point.</summary>
    public static void Fire(Vector3 at)
    {
        Aim(at);
        Do("wait 2", "down", "wait 0.05", "up", "wait 0.05");
    }

    public static Customer WaitForCustomer()
    {
        for (int i = 0; i < 100 && All<Customer>().Length == 0; i++) Do("wait 0.1");
        Do("wait 1.2");
        return All<Customer>().First();
    }
}
