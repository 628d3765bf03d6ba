// Stand-in for the Tenjin attribution SDK: one instance per API key, whose Connect calls are counted.
using System.Collections.Generic;

public static class Tenjin
{
    static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    public static BaseTenjin getInstance(string apiKey)
    {
        BaseTenjin instance;
        if (!instances.TryGetValue(apiKey, out instance))
        {
            instance = new BaseTenjin(apiKey);
            instances.Add(apiKey, instance);
        }
        return instance;
    }

    // Host: forget every instance (a fresh app start).
    public static void Reset()
    {
        instances.Clear();
    }
}

public class BaseTenjin
{
    public string ApiKey { get; private set; }
    // Host: how many times Connect was called.
    public int ConnectCount { get; private set; }

    internal BaseTenjin(string apiKey)
    {
        ApiKey = apiKey;
    }

    public void Connect()
    {
        ConnectCount++;
    }
}
