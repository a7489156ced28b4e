/*
 * Reports gameplay checkpoints to a remote metrics page. Each metric is a static MetricData
 * instance. Its Send builds a query of the shared uid, a new-game flag and the checkpoint name and
 * description, then starts a coroutine on the LevelScript singleton that issues a WWW request.
 * Metrics fire once per instance by default; ChallengeOutcome overrides OneTime to report
 * repeatedly. Inside the editor, nothing is sent unless LevelScript.TriggerCheating is set.
 */
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using System;
using System.Collections.Generic;

public class MetricData 
{
    /// <summary>
    /// Shared by every metric; stays 0 until Initialize runs. Range's int maximum is exclusive.
    /// </summary>
    public static int Uid;

    public static void Initialize()
    {
        Uid = UnityEngine.Random.Range(0, int.MaxValue);
    }

    /// <summary>
    /// Per instance, and the instances are static, so a one-time metric fires at most once per run.
    /// </summary>
    private bool hasBeenSent;

    public class MetricDataStartedGame : MetricData
    {
        public void Send()
        {
            // Sends new_game=1.
            Send(true, "InitGame", "InitGame");
        }
    }

    public class MetricDataInitialSlimeChoice : MetricData
    {
        public void Send(bool choseFight)
        {
            Send("InitSlimePick", choseFight ? "Picked Fight" : "Picked Avoid");
        }
    }

    public static MetricDataStartedGame StartedGame = new MetricDataStartedGame();
    public static MetricDataInitialSlimeChoice InitialSlimeChoice = new MetricDataInitialSlimeChoice();

    public class BaseMetricDataChallengeOutcome : BaseMetricData
    {
        /// <summary>
        /// Desc is empty; DescName becomes the prefix of the checkpoint name.
        /// </summary>
        public BaseMetricDataChallengeOutcome(string descName) : base(descName, string.Empty) {}
        protected override bool OneTime
        {
            get { return false; }
        }

        public void Send(Challenge challenge, ChallengeOutcome outcome)
        {
            // A challenge named "Slime" is reported as "CO_Slime", with the enum name of the
            // outcome as its description.
            Send(DescName + "_" + challenge.name, outcome.ToString());
        }
    }
    public static BaseMetricDataChallengeOutcome ChallengeOutcome = new BaseMetricDataChallengeOutcome("CO");

    public class BaseMetricData : MetricData
    {
        public BaseMetricData(string descName, string desc)
        {
            DescName = descName;
            Desc = desc;
        }

        public string DescName { get; set; }
        public string Desc { get; set; }

        public void Send()
        {
            // Two string arguments pick the overload that sends new_game=0.
            Send(DescName, Desc);
        }
    }

    public static BaseMetricData RunFightStarted = new BaseMetricData("RunSlimeFight", "Started Second Run Slime Fight");
    public static BaseMetricData ComicLizardStarted = new BaseMetricData("ComLizard", "Started comic lizard fight");
    public static BaseMetricData AdventureModeStarted = new BaseMetricData("AdvStart", "Started the adventure mode");
    public static BaseMetricData AdventureModeCrystals = new BaseMetricData("AdvCrystals", "Clicked Adventure mode Crystals");
    public static BaseMetricData AdventureModeComputer = new BaseMetricData("AdvComputer", "Clicked Adventure mode Computer");
    public static BaseMetricData AdventureModeTopEnter = new BaseMetricData("AdvTopEnter", "Entered the top room in adventure mode");
    public static BaseMetricData AdventureModeTopSlimes = new BaseMetricData("AdvTopSlimes", "Attacked the adventure slimes");
    public static BaseMetricData FinishedGame = new BaseMetricData("FinishedGame", "Finished The Game");

    private string BoolToNum(bool value)
    {
        return value ? "1" : "0";
    }

    protected virtual bool OneTime
    {
        get { return true; }
    }

    #region sending junk
    //Send it with the new game thing
    protected void Send(bool newGame = false, string checkpointName = "", string checkpointDesc = "")
    {
        if (Application.isEditor && !LevelScript.TriggerCheating)
            return;

        if (hasBeenSent && OneTime)
            return;

        // Set before the request starts, so a failed request is not retried.
        hasBeenSent = true;

        string url = "http://metrics.example/pages/data_handler.php?"
            + AddData("uid", Uid.ToString()) + AddData("new_game", BoolToNum(newGame)) + AddData("check_name", checkpointName) + AddData("check_desc", checkpointDesc) + AddData("inv", " ");

        Debug.Log("URL : " + url);

        // MetricData is not a MonoBehaviour, so the coroutine is hosted on the LevelScript
        // singleton.
        InstancedMonoBehaviour<LevelScript>.Instance.StartCoroutine(SendData(url));
    }

    IEnumerator SendData(string url)
    {
        WWW post = new WWW(url);

        // Waits for the request to finish; the response and any error are only logged in the
        // editor.
        yield return post;

        if (Application.isEditor)
        {
            Debug.Log(post.text);

            if (post.error != null)
            {
                Debug.Log("ERROR: " + post.error);
            }
        }
    }
    /// <summary>
    /// Sends to checkpoint
    /// </summary>
    /// <param name="checkpointName">Checkpoint name</param>
    /// <param name="checkpointDesc">checkpoint desc</param>
    protected void Send(string checkpointName = "", string checkpointDesc = "")
    {
        if (Application.isEditor && !LevelScript.TriggerCheating)
            return;

        if (hasBeenSent && OneTime)
            return;

        hasBeenSent = true;

        string url = "http://metrics.example/pages/data_handler.php?"
            + AddData("uid", Uid.ToString()) + AddData("new_game", BoolToNum(false)) + AddData("check_name", checkpointName) + AddData("check_desc", checkpointDesc) + AddData("inv", string.Empty);

        InstancedMonoBehaviour<LevelScript>.Instance.StartCoroutine(SendData(url));
    }



    private static string AddData(string name, string value)
    {
        // Each pair starts with "&", and the value is escaped: "Picked Fight" becomes
        // "Picked%20Fight".
        return "&" + name + "=" + Uri.EscapeUriString(value);
    }
    #endregion
}
