/*
 * Listens to Unity's log while enabled and posts warnings and exceptions, with device and build
 * details, as a form to a remote error log. HandleLog filters each entry by type, by a cap of
 * LIMIT_CRASHES distinct reports and by a duplicate check, and sends it only when a network is
 * reachable. CrashLog feeds reports in by hand as exceptions. The object persists across scene
 * loads and is found through a lazy singleton lookup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvitiaExceptionHandler : MonoBehaviour
{
	public const int LIMIT_CRASHES = 5;
    
	private List<string> LoggedExceptions = new List<string>();
	
	public string output = string.Empty;
	public string stack = string.Empty;
	public string result = string.Empty;

    #region Singleton
    private static NorvitiaExceptionHandler s_Instance = null;

    public static NorvitiaExceptionHandler Instance
    {
        get
        {
            if (s_Instance == null)
            {

                s_Instance = FindObjectOfType(typeof(NorvitiaExceptionHandler)) as NorvitiaExceptionHandler;

                if (s_Instance == null && Application.isEditor)
                {
                    Debug.LogError("Could not locate a NorvitiaExceptionHandler object. You have to have exactly one NorvitiaExceptionHandler in the scene.");
                }
            }

            return s_Instance;
        }
    }
    #endregion

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
		LoggedExceptions.Clear();
    }

    void OnEnable()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    void OnDisable()
    {
        Application.RegisterLogCallback(null);
    }
	
	public void CrashLog(string error, string stackTrace)
	{
		HandleLog(error, stackTrace, LogType.Exception);
	}

    void HandleLog(string error, string stackTrace, LogType type)
    {
		// output and stack are overwritten for every entry, including ones filtered out below, so
		// they show the latest entry rather than the latest one sent.
		output = type.ToString() + ": " + error;
		stack = stackTrace;
		result = string.Empty;
		
		// Once five distinct entries are recorded, nothing more is sent while this component
		// lives, since the list only grows.
		if (LoggedExceptions.Count >= LIMIT_CRASHES)
		{
			return;		// limit sending crash reports;
		}
		
		if(type != LogType.Warning && type != LogType.Exception)
		{
			return;		// we only want to log exceptions and warnings
		}
		
		if (LoggedExceptions.Contains(error + "-" + stackTrace))
		{
			return;		// don't log duplicates
		}
		// An entry is recorded before the reachability check, so one logged offline still counts
		// toward the cap and is never sent later.
		LoggedExceptions.Add(error + "-" + stackTrace);
		
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			StartCoroutine(ThreadLogError(error, stackTrace));
		}
    }

    private IEnumerator ThreadLogError(string error, string stackTrace)
    {
        WWWForm form = new WWWForm();

        form.AddField("Error", error);
        form.AddField("StackTrace", stackTrace);
        form.AddField("Key", "YOUR_LOG_KEY");
		form.AddField("Product", Globals.GAMENAME + " - " + NorvitiaPlatform.platformType.ToString());
		form.AddField("Version", "1.01");
		form.AddField("DeviceModel", SystemInfo.deviceModel);
		form.AddField("DeviceType", SystemInfo.deviceType.ToString());
		form.AddField("LoadedLevelName", Application.loadedLevelName);
		form.AddField("MaxTextureSize", SystemInfo.maxTextureSize);
		form.AddField("OperatingSystem", SystemInfo.operatingSystem);
		form.AddField("Platform", Application.platform.ToString());
		form.AddField("SystemMemorySize", SystemInfo.systemMemorySize);
		form.AddField("UnityVersion", Application.unityVersion);
		form.AddField("DeviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
		form.AddField("SystemLanguage", Application.systemLanguage.ToString());

        string logErrorScript = "http://www.errorlog.example/logerror.php";
		
        WWW www = new WWW(logErrorScript, form);
        yield return www;
		if (www != null && string.IsNullOrEmpty(www.error))
		{
			// result is set only on success; HandleLog clears it at the start of each new entry.
			result = "Logged! " + www.text;
		}
    }
}
