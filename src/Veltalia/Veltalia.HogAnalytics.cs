/*
 * Builds Google Analytics Measurement Protocol hits for game events and posts each as a form to
 * the collect endpoint. Public methods fill a Hashtable with custom dimensions and pass it down a
 * chain of private builders, each of which copies it and adds hit fields. _queue then stamps the
 * identity fields set by init, queues the hit with its time, and drains the queue at once when the
 * network is reachable. Timed spans wait in a dictionary under a label until an end call turns
 * them into timing hits. All state is static, so init must succeed before any hit is kept, and a
 * difficulty stored by one call is reported by later ones.
 */
using Veltalia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Veltalia {
  // Veltalia's interface to Google Analytics
  public class HogAnalytics {
    // Custom dimensions
    /// <summary>
    /// Custom dimension slots sent with events; cd5 is not used here, so a new dimension needs a
    /// free index that matches the property's setup.
    /// </summary>
    private const String _efScene = "cd1";
    private const String _efItem = "cd2";
    private const String _efDifficulty = "cd3";
    private const String _efItem2 = "cd4";
    private const String _efMinigame = "cd6";
    private const String _efCutscene = "cd7";

    /// <summary>
    /// One queued hit: its finished field table and the local time it was queued, used for the
    /// queue-time field when it is finally sent.
    /// </summary>
    private struct PendingEvent {
      public Hashtable data;
      public DateTime insertTime;
    }

    /// <summary>
    /// An open timer: its start time, the category and variable the timing hit will be reported
    /// under, and a private copy of the fields given at start.
    /// </summary>
    struct PendingTimer {
      public System.DateTime startTime;
      public String category;
      public String variable;
      public Hashtable extraData;
    }

    private static String _userAgent;
    private static String _appName;
    private static String _appVersion;
    private static String _playerId;
    private static String _apiKey;
    private static String _difficulty;

    /// <summary>
    /// Hits wait here in order; each _processQueue call that finds a network sends all of them, so
    /// hits queued while offline go out on the next call.
    /// </summary>
    private static Queue<PendingEvent>          _queuedEvents = new Queue<PendingEvent>();
    /// <summary>
    /// Open timers keyed by a label the caller builds, such as "Journal:" plus the scene; the start
    /// and end calls must build the same key.
    /// </summary>
    private static Dictionary<String, PendingTimer>   _trackedTiming = new Dictionary<String, PendingTimer>();

    /// <summary>
    /// Stays false until init passes its checks; _queue drops hits until then.
    /// </summary>
    private static bool _initialized = false;
    private static bool _debugRequests = false;
    private static RNGCryptoServiceProvider _rngCsp = new RNGCryptoServiceProvider();

    #region SenderFunctions
    /// <summary>
    /// Runs as a coroutine on JobManager: yield return on the WWW resumes once the request
    /// finishes. The hit was already dequeued, so an error is only logged and the hit is not sent
    /// again.
    /// </summary>
    private static IEnumerator _waitForResponse(WWW www) {
      yield return www;

      // Print error bits to console.
      if(www.error != null) {
        Debug.Log("Analytics Error: " + www.error);
      }
    }

    private static void _processQueue() {
      // Offline: everything stays queued for a later call.
      if (Application.internetReachability == NetworkReachability.NotReachable) {
        return;
      }

      while(_queuedEvents.Count > 0) {
        PendingEvent queued = _queuedEvents.Dequeue();
        // How long the hit sat in the queue. Example: queued at 12.000 s and sent at 17.500 s
        // gives qt 5500.
        TimeSpan span = DateTime.Now - queued.insertTime;

        WWWForm form = new WWWForm();
        // A hit sent in the same instant it was queued gets no qt field.
        if(span.TotalMilliseconds > 0.0f) {
          form.AddField("qt", span.TotalMilliseconds.ToString());
        }

        foreach (DictionaryEntry j in queued.data) {
          // Every value is sent as a string; a value set to null, such as a difficulty not chosen yet,
          // goes out empty.
          form.AddField(j.Key.ToString(), Convert.ToString(j.Value));
        }

        // Starts from the form's own headers so the body's content type is kept alongside the user
        // agent.
        Hashtable headers = form.headers;

        // NOTE: WWW will die without an agent being specified. We use a fake agent because WWW will
        // normally default to someting bogus like "unity-player/1.0".
        headers["User-Agent"] = _userAgent;

        if (_debugRequests) {
          Debug.Log("Sent New Analytics Request");

          foreach (DictionaryEntry j in headers) {
            Debug.Log("Header - " + j.Key.ToString() + " : " + j.Value.ToString());
          }

          Debug.Log("Data - " + System.Text.Encoding.ASCII.GetString (form.data));
        }

        // The send is asynchronous; the loop goes on to the next hit without waiting for a reply.
        WWW www = new WWW("http://www.google-analytics.com/collect", form.data, headers);
        // HogAnalytics is not a MonoBehaviour, so it borrows the JobManager instance to run the
        // coroutine.
        JobManager.instance.StartCoroutine(_waitForResponse(www));
      }
    }

    /// <summary>
    /// Common end of every hit builder: rejects hits before init, adds the fields every hit needs,
    /// then queues the hit and tries to send right away.
    /// </summary>
    private static void _queue(Hashtable data) {
      if (!_initialized) {
        Debug.Log("Analytics query sent but library was not initialized; ignoring.");
        return;
      }

      // All events must include these
      // https://developers.google.com/analytics/devguides/collection/protocol/v1/reference#required

      // Google Analytics version
      data.Add("v", "1");
      // Your analytics tracking ID
      data.Add("tid", _apiKey);
      // A value uniquely identifying a user for the lifetime of their use of the application.
      data.Add("cid", _playerId);
      // The application name.
      data.Add("an", _appName);
      // The application version.
      data.Add("av", _appVersion);

      PendingEvent queued = new PendingEvent();
      queued.data = data;
      queued.insertTime = DateTime.Now;
      _queuedEvents.Enqueue(queued);

      _processQueue();
    }

    // Generalized event call for all non E-commerce events
    private static void _queueEvent(String category, String action, Hashtable extraData) {
      // Each builder works on its own copy, so the caller's table is left as it was and can be
      // handed to several builders in a row, as startScene does. Hashtable.Add throws if a key is
      // already present, so callers must not put protocol keys such as t or ec into extraData.
      extraData = (Hashtable)extraData.Clone();

      // Data type
      extraData.Add("t", "event");

      // Event value
      extraData.Add("ec", category);
      extraData.Add("ea", action);

      _queue(extraData);
    }

    // This is the 'transaction' event as prompted by:
    // https://developers.google.com/analytics/devguides/collection/protocol/v1/reference#Events
    private static void _queueEcomTrans(String transactionId, String currencyCode, decimal totalPrice, Hashtable extraData) {
      // Transaction hit: ti ties it to the item hits with the same id, and tr holds the total as a
      // decimal until it is turned into text at send time.
      extraData = (Hashtable)extraData.Clone();

      // Data type
      extraData.Add("t", "transaction");

      // Event value
      extraData.Add("ti", transactionId);
      extraData.Add("tr", totalPrice);
      extraData.Add("cu", currencyCode);

      _queue(extraData);
    }

    /// <summary>
    /// Item hit for one line of a purchase; price and quantity are turned into text here, while the
    /// other fields are plain strings.
    /// </summary>
    private static void _queueEcomItem(String transactionId, String currencyCode, String name, String category, String sku, decimal price, int quantity, Hashtable extraData) {
      extraData = (Hashtable)extraData.Clone();

      // Data type
      extraData.Add("t", "item");

      // Event value
      extraData.Add("ti", transactionId);
      extraData.Add("in", name);
      extraData.Add("ip", price.ToString());
      extraData.Add("iq", quantity.ToString());
      extraData.Add("ic", sku);
      extraData.Add("iv", category);
      extraData.Add("cu", currencyCode);

      _queue(extraData);
    }

    // Generalized event call for event label
    private static void _queueEvent(String category, String action, String label, Hashtable extraData) {
      // Adds the label, then hands off to the base overload, which copies again and adds t, ec and
      // ea.
      extraData = (Hashtable)extraData.Clone();

      // Event value
      extraData.Add("el", label);

      _queueEvent(category, action, extraData);
    }

    // Generalized event call for event label and value
    private static void _queueEvent(String category, String action, String label, int value, Hashtable extraData) {
      // Adds the integer value, then goes through the label overload. Example: addProfile(3)
      // yields ev 3, an empty el, ec Menu and ea Profile.Add before _queue adds the identity
      // fields.
      extraData = (Hashtable)extraData.Clone();

      // Event value
      extraData.Add("ev", value);

      _queueEvent(category, action, label, extraData);
    }

    // Generalized page view call
    // https://developers.google.com/analytics/devguides/collection/protocol/v1/reference#screenview
    private static void _queuePage(String category, String name, Hashtable extraData) {
      // Screen-view hit whose name joins category and name with a dot, so category Menu and item
      // Credits give cd Menu.Credits. The key cd is separate from the numbered custom dimension
      // keys.
      extraData = (Hashtable)extraData.Clone();

      // Data type
      extraData.Add("t", "appview");

      // Screen value
      extraData.Add("cd", category + "." + name);

      _queue(extraData);
    }
    #endregion

    #region TimeManagement
    /// <summary>
    /// Copies extraData at start, so changes the caller makes afterwards do not reach the timing
    /// hit.
    /// </summary>
    private static void _startTiming(String idx, String category, String variable, Hashtable extraData) {
      if (_trackedTiming.ContainsKey(idx)) {
        Debug.LogWarning("Attempted to start time tracking on the same label twice; ignoring.");
      }

      PendingTimer timer = new PendingTimer();
      timer.startTime = DateTime.Now;
      timer.category = category;
      timer.variable = variable;
      timer.extraData = (Hashtable)extraData.Clone();

      _trackedTiming[idx] = timer;
    }

    /// <summary>
    /// Turns an open timer into a timing hit; the entry is removed first, so a second end call for
    /// the same label only logs a warning.
    /// </summary>
    private static void _queueTiming(String idx) {
      if (!_trackedTiming.ContainsKey(idx)) {
        Debug.LogWarning("Attempted to end time tracking on an invalid label.");
        return;
      }

      PendingTimer timer = _trackedTiming[idx];
      _trackedTiming.Remove(idx);

      DateTime currently = DateTime.Now;
      Debug.Log(currently);
      Debug.Log(timer.startTime);
      Debug.Log(currently - timer.startTime);
      // Elapsed wall-clock milliseconds, truncated to int. Example: a timer started 2.7504 s
      // before this call gives utt 2750.
      int time = (int)((currently - timer.startTime).TotalMilliseconds);

      // The timer's own copy is used directly; nothing else holds it once the entry is removed.
      Hashtable extraData = timer.extraData;

      extraData.Add("t", "timing");
      extraData.Add("utc", timer.category);
      extraData.Add("utv", timer.variable);
      extraData.Add("utt", time);

      _queue(extraData);
    }

    /// <summary>
    /// Changes the category and variable an open timer will report, without touching its start
    /// time. The end methods use it so that completed runs are reported under a different variable
    /// than skipped ones.
    /// </summary>
    private static void _updateTiming(String idx, String category, String variable) {
      if (!_trackedTiming.ContainsKey(idx)) {
        Debug.LogWarning("Attempted to modify time tracking on an invalid label.");
        return;
      }

      // PendingTimer is a struct, so this is a copy; the write back below is what stores the
      // change.
      PendingTimer timer = _trackedTiming[idx];
      timer.category = category;
      timer.variable = variable;
      _trackedTiming[idx] = timer;
    }

    /// <summary>
    /// Ends every open timer, each sending a timing hit measured up to now.
    /// </summary>
    public static void _flushAllTimers() {
      // The keys are copied first because _queueTiming removes entries, and changing a Dictionary
      // while enumerating its keys throws.
      List<String> indicies = new List<String>();
      foreach (String i in _trackedTiming.Keys) {
        indicies.Add(i);
      }

      foreach (String i in indicies) {
        _queueTiming(i);
      }
    }
    #endregion

    #region Init
    /// <summary>
    /// Formats one byte as two lowercase hex digits. Example: 0xA7 gives index 10 for the high
    /// nibble and 7 for the low one, so "a7".
    /// </summary>
    private static String _bth(Byte value) {
      char[] hexDigits = {'0', '1', '2', '3', '4',
                         '5', '6', '7', '8', '9',
                         'a', 'b', 'c', 'd', 'e', 'f'};

      return hexDigits[(value >> 4) & 0xf] + "" + hexDigits[value & 0xf];
    }

    /// <summary>
    /// Builds a random version 4 UUID string in 8-4-4-4-12 hex form from 16 random bytes.
    /// </summary>
    public static String generatePlayerId() {
      byte[] buffer = new byte[16];
      _rngCsp.GetBytes(buffer);

      // RFC4122 V4
      buffer[6] = (byte)((buffer[6] & 0x0F) | (4 << 4));
      // The line above forces the high nibble of byte 6 to 4 (0xC3 becomes 0x43); this one forces
      // the top two bits of byte 8 to 10 (0xFF becomes 0xBF).
      buffer[8] = (byte)((buffer[8] & 0x3F) | 0x80);

      // Bytes 0-3, 4-5, 6-7, 8-9 and 10-15 give the five groups, 36 characters with the hyphens.
      return (
        _bth(buffer[0]) + _bth(buffer[1]) + _bth(buffer[2]) + _bth(buffer[3]) + "-" +
        _bth(buffer[4]) + _bth(buffer[5]) + "-" +
        _bth(buffer[6]) + _bth(buffer[7]) + "-" +
        _bth(buffer[8]) + _bth(buffer[9]) + "-" +
        _bth(buffer[10]) + _bth(buffer[11]) + _bth(buffer[12]) + _bth(buffer[13]) + _bth(buffer[14]) + _bth(buffer[15])
      );
    }

    /// <summary>
    /// Stores the identity fields and user agent used by every later hit. A failed check returns
    /// before _initialized is set and leaves the earlier state as it was.
    /// </summary>
    public static void init(String appName, String appVersion, String playerId, String apiKey, bool debugRequests = false) {
      if (appName == String.Empty || appVersion == String.Empty || playerId == String.Empty || apiKey == String.Empty) {
        Debug.LogError("You must specify a value for all init fields.");
        return;
      }

      // Accepts 8-4-4-4-12 hex groups in either letter case, with an optional brace at either end,
      // so output of generatePlayerId passes.
      Regex isUUID = new Regex("^(\\{{0,1}([0-9a-fA-F]){8}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){12}\\}{0,1})$");

      if (!isUUID.IsMatch(playerId)) {
        Debug.LogError("Your PlayerID is not in a RFC4122 V4 UUID format.");
        return;
      }

      // These platforms name themselves in the agent; any other, such as a Linux player, gets this
      // one.
      _userAgent = "Mozilla/5.0 (" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity";

      // Each check below replaces the default when the platform matches; the platforms differ, so
      // at most one of them applies.
      if (Application.platform == RuntimePlatform.OSXEditor) {
        _userAgent = "Mozilla/5.0 (UnityEditor;" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity";
      }

      if (Application.platform == RuntimePlatform.OSXPlayer) {
        _userAgent = "Mozilla/5.0 (Macintosh;" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity";
      }

      if (Application.platform == RuntimePlatform.WindowsEditor) {
        _userAgent = "Mozilla/5.0 (UnityEditor;" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity";
      }

      if (Application.platform == RuntimePlatform.WindowsPlayer) {
        _userAgent = "Mozilla/5.0 (Windows;" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity";
      }

      if (Application.platform == RuntimePlatform.Android) {
        _userAgent = "Mozilla/5.0 (Android;" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity";
      }

      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        _userAgent = "Mozilla/5.0 (iOS;" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity";
      }

      _appName = appName;
      _debugRequests = debugRequests;
      _appVersion = appVersion;
      _playerId = playerId;
      _apiKey = apiKey;

      // From here on _queue accepts hits.
      _initialized = true;
    }


    /// <summary>
    /// Sets the difficulty reported by later events and opens the session timer, which is sent when
    /// endSession flushes it.
    /// </summary>
    public static void startSession(String difficulty) {
      _difficulty = difficulty;

      _startTiming("session", "Session", "Duration", new Hashtable());
    }

    /// <summary>
    /// Flushing sends every open timer, including any guide, journal, scene, minigame or cutscene
    /// timer still running, not only the session one.
    /// </summary>
    public static void endSession() {
      _flushAllTimers();
    }
    #endregion

    #region Hint
    // When the user uses a hint item a specific number of times in a specific scene
    public static void useHint(String scene, String item) {
      // The hint item goes out both as cd2 and as the event label.
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efItem, item);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Hint", "Hint.Use", item, extraData);
    }
    #endregion

    #region Strategy Guide
    // When the user enters or leaves the strategy guide
    public static void openStrategyGuide(String scene) {
      // An open event goes out now and a timer starts under "StrategyGuide:" plus the scene; each
      // gets its own copy of extraData.
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("StrategyGuide", "Guide.Open", extraData);
      _startTiming("StrategyGuide:"+scene, "StrategyGuide", "DurationOpen", extraData);
    }

    public static void closeStrategyGuide(String scene) {
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("StrategyGuide", "Guide.Close", extraData);
      // Needs the same scene as openStrategyGuide; with no open timer under that key only a
      // warning is logged.
      _queueTiming("StrategyGuide:"+scene);
    }
    #endregion

    #region Tutorial
    // When the user chooses a 'skip this step' option on a tutorial step
    // We could use this to evaluate tutorial fluidity
    public static void skipTutorialStep(String step) {
      // The step goes out as the label, with no custom dimensions.
      Hashtable extraData = new Hashtable();
      _queueEvent("Tutorial", "Step.Skip", step, extraData);
    }
    #endregion

    #region Sidebar
    /// <summary>
    /// Same pattern as the strategy guide: an open event now and a timer under "Journal:" plus the
    /// scene until closeJournal.
    /// </summary>
    public static void openJournal(String scene) {
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Journal", "Journal.Open", extraData);
      _startTiming("Journal:"+scene, "Journal", "DurationOpen", extraData);
    }

    public static void closeJournal(String scene) {
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Journal", "Journal.Close", extraData);
      _queueTiming("Journal:"+scene);
    }
    #endregion
    #region Wrong Item Used
    // When the user uses an item incorrectly or 'incorrectly' (out of context)
    public static void wrongItemUsed(String scene, String item, String usedOn) {
      // Sends the item as cd2 and as the label, and the thing it was used on as cd4.
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efItem, item);
      extraData.Add(_efItem2, usedOn);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Scene", "Item.Used.InError", item, extraData);
    }
    #endregion

    #region Progression Funnel
    // Keep track of where players are dropping off within a scene as a representation of time
    public static void startScene(String scene, String difficulty) {
      // Stores the difficulty for later events, then sends a start event, opens a timer and sends
      // a screen view, all from one table.
      _difficulty = difficulty;

      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Scene", "Scene.Start", extraData);
      // The key is "Scene" plus the scene name with no separator; endScene must rebuild it the
      // same way. Unless changed, the timer reports under SceneSkippedAfter.
      _startTiming("Scene"+scene, "Scene", "SceneSkippedAfter", extraData);
      _queuePage("Scene", scene, extraData);
    }

    /// <summary>
    /// complete chooses both the event action and, through _updateTiming, whether the timing goes
    /// out as TimeInScene or keeps SceneSkippedAfter.
    /// </summary>
    public static void endScene(String scene, String difficulty, bool complete) {
      _difficulty = difficulty;

      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      if (complete) {
        _queueEvent("Scene", "Scene.End", extraData);
      } else {
        _queueEvent("Scene", "Scene.Skipped", extraData);
      }

      if (complete) {
        _updateTiming("Scene"+scene, "Scene", "TimeInScene");
      }
      // The timing is sent either way; a scene that was never started only logs a warning.
      _queueTiming("Scene"+scene);
    }
    #endregion

    #region Minigame
    // Keep track of where players are dropping off within a scene as a representation of time
    public static void startMinigame(String minigame, String difficulty) {
      // Same flow as startScene, keyed by "Minigame" plus the name and reported with cd6.
      _difficulty = difficulty;

      Hashtable extraData = new Hashtable();
      extraData.Add(_efMinigame, minigame);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Minigame", "Minigame.Start", extraData);
      _startTiming("Minigame"+minigame, "Minigame", "MinigameSkippedAfter", extraData);
      _queuePage("Minigame", minigame, extraData);
    }

    /// <summary>
    /// Mirrors endScene for minigames: complete picks the action and relabels the timing before it
    /// is sent.
    /// </summary>
    public static void endMinigame(String minigame, String difficulty, bool complete) {
      _difficulty = difficulty;

      Hashtable extraData = new Hashtable();
      extraData.Add(_efMinigame, minigame);
      extraData.Add(_efDifficulty, _difficulty);

      if (complete) {
        _queueEvent("Minigame", "Minigame.End", extraData);
      } else {
        _queueEvent("Minigame", "Minigame.Skipped", extraData);
      }

      if (complete) {
        _updateTiming("Minigame"+minigame, "Scene", "TimeInMinigame");
      }
      _queueTiming("Minigame"+minigame);
    }
    #endregion

    #region Cutscene Viewed
    // Keep track of where players are dropping off within a scene as a representation of time
    public static void startCutscene(String cutscene) {
      // Same flow as startScene without a difficulty, reported with cd7.
      Hashtable extraData = new Hashtable();
      extraData.Add(_efCutscene, cutscene);

      _queueEvent("Cutscene", "Cutscene.Start", extraData);
      _startTiming("Cutscene"+cutscene, "Cutscene", "CutsceneSkippedAfter", extraData);
      _queuePage("Cutscene", cutscene, extraData);
    }

    /// <summary>
    /// Mirrors endScene for cutscenes, with no difficulty field.
    /// </summary>
    public static void endCutscene(String cutscene, bool complete) {
      Hashtable extraData = new Hashtable();
      extraData.Add(_efCutscene, cutscene);

      if (complete) {
        _queueEvent("Cutscene", "Cutscene.End", extraData);
      } else {
        _queueEvent("Cutscene", "Cutscene.Skipped", extraData);
      }

      if (complete) {
        _updateTiming("Cutscene"+cutscene, "Cutscene", "TimeInCutscene");
      }
      _queueTiming("Cutscene"+cutscene);
    }
    #endregion

    // Use this for keeping track of player advancement and overall skipping in terms of success/failure
    public static void startMainStory() {
      // Progress events carry no custom dimensions, only category and action.
      Hashtable extraData = new Hashtable();
      _queueEvent("Progress", "MainStory.Start", extraData);
    }

    public static void endMainStory() {
      Hashtable extraData = new Hashtable();
      _queueEvent("Progress", "MainStory.End", extraData);
    }

    public static void startBonusChapter() {
      Hashtable extraData = new Hashtable();
      _queueEvent("Progress", "BonusChapter.Start", extraData);
    }

    public static void endBonusChapter() {
      Hashtable extraData = new Hashtable();
      _queueEvent("Progress", "BonusChapter.End", extraData);
    }

    #region Redundant Clicks
    // NOTE: Untimed, inaccurate
    public static void overClicked(String scene) {
      // One event per call, with scene and difficulty.
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Scene", "OverClicked", extraData);
    }
    #endregion

    #region Journal
    public static void collectJournalNote(String item) {
      // Reports the note as cd2, with no scene.
      Hashtable extraData = new Hashtable();
      extraData.Add(_efItem, item);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Journal", "Collect.Note", extraData);
    }
    #endregion

    #region Paywall
    // Player hit unpaid content pay wall / trial expired before purchase
    public static void hitPaywall() {
      Hashtable extraData = new Hashtable();
      _queueEvent("Progress", "Paywall.Hit", extraData);
    }
    #endregion

    #region Quit Game
    // Player quit out while in progress
    public static void exitGame(String scene) {
      // Sends scene and difficulty at exit; open timers are not flushed here.
      Hashtable extraData = new Hashtable();
      extraData.Add(_efScene, scene);
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Session", "Exit.Game", extraData);
    }
    #endregion

    #region Main Menu
    public static void viewMenuItem(String item) {
      // Sends an event and a screen view named Menu plus the item; the item itself appears only in
      // the screen name.
      Hashtable extraData = new Hashtable();

      _queueEvent("Menu", "Item.Viewed", extraData);
      _queuePage("Menu", item, extraData);
    }

    public static void viewConceptArt() {
      Hashtable extraData = new Hashtable();

      _queueEvent("Extras", "ConceptArt.Viewed", extraData);
      _queuePage("Extras", "ConceptArt", extraData);
    }

    public static void saveWallpaper(String name) {
      // The wallpaper name goes out as the label.
      Hashtable extraData = new Hashtable();

      _queueEvent("Extras", "Wallpaper.Saved", name, extraData);
    }

    public static void requestRating() {
      Hashtable extraData = new Hashtable();

      _queueEvent("Social", "Rating.Request", extraData);
    }

    public static void rateGame() {
      Hashtable extraData = new Hashtable();

      _queueEvent("Social", "Rated", extraData);
    }

    public static void share() {
      Hashtable extraData = new Hashtable();

      _queueEvent("Social", "Share", extraData);
    }
    #endregion

    #region Options
    public static void setDifficulty(String difficulty) {
      Hashtable extraData = new Hashtable();
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Menu", "Difficulty.Set", difficulty, extraData);
    }

    /// <summary>
    /// The increment goes out as the event value with the option as label, followed by a screen
    /// view named Option plus the option.
    /// </summary>
    public static void increaseOptionValue(String option, int increment) {
      Hashtable extraData = new Hashtable();

      _queueEvent("Menu", "Option.Increased", option, increment, extraData);
      _queuePage("Option", option, extraData);
    }

    public static void decreaseOptionValue(String option, int increment) {
      Hashtable extraData = new Hashtable();

      _queueEvent("Menu", "Option.Decreased", option, increment, extraData);
      _queuePage("Option", option, extraData);
    }

    /// <summary>
    /// turnOff true sends Tutorial.Disable and false sends Tutorial.Enable; a screen view follows
    /// either way.
    /// </summary>
    public static void enableTutorial(bool turnOff) {
      Hashtable extraData = new Hashtable();

      if (!turnOff) {
        _queueEvent("Menu", "Tutorial.Enable", extraData);
      } else {
        _queueEvent("Menu", "Tutorial.Disable", extraData);
      }

      _queuePage("Option", "Tutorial", extraData);
    }
    #endregion

    #region Profiles

    /// <summary>
    /// The profile count goes out as the event value with an empty label.
    /// </summary>
    public static void addProfile(int numProfiles) {
      Hashtable extraData = new Hashtable();

      _queueEvent("Menu", "Profile.Add", String.Empty, numProfiles, extraData);
    }

    /// <summary>
    /// Stores the difficulty for later events before sending it with the switch.
    /// </summary>
    public static void switchProfile(int numProfiles, String difficulty) {
      _difficulty = difficulty;

      Hashtable extraData = new Hashtable();
      extraData.Add(_efDifficulty, _difficulty);

      _queueEvent("Menu", "Profile.Switch", String.Empty, numProfiles, extraData);
    }
    #endregion

    #region Rewards

    /// <summary>
    /// The collectible or achievement name is the label.
    /// </summary>
    public static void earnItem(String collectibleOrAchievement) {
      Hashtable extraData = new Hashtable();

      _queueEvent("Rewards", "Item.Earned", collectibleOrAchievement, extraData);
    }

    /// <summary>
    /// One purchased line; purchase sends each one with quantity 1.
    /// </summary>
    public struct StoreItem {
      public String name;
      public String category;
      public String sku;
      public decimal price;
    }

    /// <summary>
    /// Sends one item hit per entry, then one transaction hit with the summed price. Example: items
    /// at 0.99 and 1.99 send two item hits and a transaction with tr 2.98; an empty list still
    /// sends a transaction with tr 0.
    /// </summary>
    public static void purchase(String transactionId, String currencyCode, List<StoreItem> items) {
      decimal totalPrice = new decimal(0);

      foreach (StoreItem item in items) {
        totalPrice += item.price;

        Hashtable extraData = new Hashtable();
        _queueEcomItem(transactionId, currencyCode, item.name, item.category, item.sku, item.price, 1, extraData);
      }

      {
        // The block scopes a second extraData, and the transaction is queued after all the item
        // hits.
        Hashtable extraData = new Hashtable();
        _queueEcomTrans(transactionId, currencyCode, totalPrice, extraData);
      }
    }
    #endregion
  }
} // Veltalia
