// Starts the game as the start does (server stand-in, layout, boot scene) for each test, on a fresh data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly Server.GameServer Server;
    public readonly string DataDir;

    /// <summary>A device with a fresh data folder and the game's server up (or down when online is false).</summary>
    public Game(bool online = true)
    {
        DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Facebook.Unity.FB.Reset();                             // before the server reads the players' file
        Server = new Server.GameServer(FreePort());
        if (online) Server.Start();
        Application.systemLanguage = SystemLanguage.English;   // the device's language, not the machine's culture
        Firebase.Messaging.FirebaseMessaging.Reset();
        IronSource.Reset();
        Tenjin.Reset();
        BillingStandIn.Reset();
        Device.LocalNotifications.CancelAll();
    }

    /// <summary>Launches the app and steps frames until the boot has ended; a returning player skips the intro.</summary>
    public Game Boot(bool returning = true)
    {
        Launch();
        if (returning) CyreVex.OfflineData.SetBool("FIRST_PLAY", false);
        SceneManager.LoadScene("boot");
        Assert.True(Engine.RunUntil(Layout.BootEnded, 120f), "the boot did not end:\n" + string.Join("\n", Debug.Logs));
        return this;
    }

    /// <summary>A new launch of the app on the same device: the engine's state is dropped, the data folder kept.</summary>
    public void Launch()
    {
        Application.persistentDataPath = DataDir;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Screen.width = 1080;
        Screen.height = 1920;
        Debug.Output = null;
        Engine.Reset();
        ResetStatics();
        Layout.Install(Server.BaseUrl);
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static MenuItem Current => UIManager.Instance.GetCurrentMenu();

    /// <summary>Steps until the menu or popup of that type is on top and its show animation has ended.</summary>
    public static void WaitFor(MenuType type, float seconds = 10f)
    {
        Assert.True(Engine.RunUntil(() => Current != null && Current.GetMenuType() == type && !UIManager.Instance.IsMenuInTransition(), seconds),
            "expected " + type + " on top, found " + (Current == null ? "nothing" : Current.GetMenuType().ToString()));
    }

    static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>A launch is a new process: the game's static state (plain singletons, settings, tables) is put back as it
    /// was before the first launch of the test run, collections copied afresh.</summary>
    static void ResetStatics()
    {
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            var types = new HashSet<Type>();
            foreach (Type t in typeof(Boot).Assembly.GetTypes())
                for (Type b = t; b != null && b.Assembly == typeof(Boot).Assembly; b = b.BaseType)
                    if (!b.ContainsGenericParameters) types.Add(b);
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
        }
        foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
        {
            object value = field.Value;
            if (value is System.Collections.ICollection && value.GetType().IsGenericType)
                value = Activator.CreateInstance(value.GetType(), value);
            field.Key.SetValue(null, value);
        }
    }

    /// <summary>The object of that name at or under root, depth first, or null.</summary>
    public static Transform Named(Transform root, string name)
    {
        if (root.name == name) return root;
        foreach (Transform child in root)
        {
            Transform found = Named(child, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>A tap on a button: what its onClick calls.</summary>
    public static void Tap(UnityEngine.UI.Button button)
    {
        button.onClick.Invoke();
        Engine.Step();
    }

    /// <summary>One finger stroke through the given screen points, a frame each, then the finger lifts.</summary>
    public static void Stroke(params Vector2[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = points[i], phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved, type = TouchType.Direct });
            Engine.Step();
        }
        Input.SetTouches(new Touch { fingerId = 0, position = points[points.Length - 1], phase = TouchPhase.Ended, type = TouchType.Direct });
        Engine.Step();
        Input.SetTouches();
        Engine.Step();
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        Engine.Reset();
        Server.Dispose();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
