using UnityEngine;

public class PlatformKongregateBehaviour : NorvitiaPlatformMonobehaviour {

    public static bool isKongregateReady = false;
    public static int userId = -1;
    public static string username = "";
    public static string gameAuthToken = "";

    /// <summary>
    /// The page calls back by this GameObject's name and the method name, so renaming either stops
    /// the callback.
    /// </summary>
    public void Start() {
        Application.ExternalEval(
           "if(typeof(kongregateUnitySupport) != 'undefined'){ " +
            "kongregateUnitySupport.initAPI('" + gameObject.name + "'," +
            "'OnKongregateAPILoaded');" +
           "};");
    }

    // This is the callback triggered on loading the Kongregate API.
    // The info string holds the user id, username and auth token,
    // separated like this: "userID|username|gameAuthToken"
    public void OnKongregateAPILoaded(string userInfoString) {
        isKongregateReady = true;
        // Expects exactly three fields with a numeric id; fewer fields or a non-numeric id throws.
        string[] parameters = userInfoString.Split(char.Parse("|"));
        userId = int.Parse(parameters[0]);
        username = parameters[1];
        gameAuthToken = parameters[2];
    }

    /// <summary>
    /// Does nothing until the API callback has run.
    /// </summary>
    public static void SubmitStatsStars(int theStars) {
        if (isKongregateReady) {
            Application.ExternalCall("kongregate.stats.submit", "Stars", theStars);
        }
    }

}
