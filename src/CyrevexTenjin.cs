/*
 * Connects the Tenjin SDK with the serialized API key, both when Init is called and again each
 * time the application resumes from a pause. getTenjinInstance asks Tenjin for the instance for
 * that key on every call, and connecting goes through it.
 */
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;

public class CyrevexTenjin : SingletonPersistentAutoCreate<CyrevexTenjin>
{
    [Header("Tenjin API Key")]
    [SerializeField]
    private string tenjinAPIKey = "YOUR_TENJIN_API_KEY";

    public void Init()
    {
        ConnectTenjin();
    }

    #region Handle tenjin activity
    private void OnApplicationPause(bool pauseStatus)
    {
        // Unity passes false when the app returns from a pause, so a connect runs on every resume
        // as well as on Init.
        if (!pauseStatus)
        {
            ConnectTenjin();
        }
    }
    #endregion

    #region Access tenjin instance
    public BaseTenjin getTenjinInstance()
    {
        return Tenjin.getInstance(tenjinAPIKey);
    }
    #endregion

    #region Tenjin functions

    /// <summary>
    /// Start Tenjin
    /// </summary>
    private void ConnectTenjin()
    {
        getTenjinInstance().Connect();
    }
    #endregion
}
