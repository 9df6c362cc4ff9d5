using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using GaCollect;
using UnityEngine;
using Veltalia;
using Xunit;

// Every hit goes through WWW and HttpClient's default proxy to the collection stand-in on loopback.
public class AnalyticsTests : IClassFixture<AnalyticsTests.Collector> {
  /// <summary>
  /// As a class fixture it is built once for the whole class, so one server and one proxy setting
  /// serve every test.
  /// </summary>
  public class Collector {
    /// <summary>
    /// Port 0 lets the system pick a free port; Url then reports the port it chose.
    /// </summary>
    public readonly CollectServer Server = new CollectServer(0);

    public Collector() {
      Server.StartAsync().Wait();
      // The proxy setting is process-wide. Each stub WWW makes a new HttpClient, so every request
      // goes to this server, which also accepts the proxied absolute-form path.
      HttpClient.DefaultProxy = new WebProxy(Server.Url);
    }
  }

  /// <summary>
  /// Static, so every test and the constructor's init use one id; the first test checks its format.
  /// </summary>
  static readonly string playerId = HogAnalytics.generatePlayerId();
  readonly CollectServer server;

  public AnalyticsTests(Collector collector) {
    server = collector.Server;
    HogAnalytics.init("Game", "1.0", playerId, "UA-1-1");
  }

  /// <summary>
  /// Console.Out is restored in finally even when a call throws. Hits are read as soon as the calls
  /// return, so each post must have finished by then.
  /// </summary>
  List<Hit> send(Action calls, out string log) {
    server.Hits.Clear();
    TextWriter console = Console.Out;
    StringWriter capture = new StringWriter();
    Console.SetOut(capture);
    try {
      calls();
    } finally {
      Console.SetOut(console);
    }
    log = capture.ToString();
    return server.Hits.ToList();
  }

  /// <summary>
  /// Splits each expected "key=value" at its first '=' and rebuilds it from the hit. A missing
  /// field reads as "key=", so "el=" passes whether the label is empty or absent.
  /// </summary>
  static void has(Hit hit, params string[] fields) {
    foreach (string field in fields) {
      string key = field.Split('=')[0];
      Assert.Equal(field, key + "=" + hit.Fields.GetValueOrDefault(key));
    }
  }

  /// <summary>
  /// Gives the hit type plus its event action, else its screen name, else timing category/variable.
  /// For example, a timing hit gives "timing Scene/TimeInScene". It throws if a hit has none of
  /// these fields.
  /// </summary>
  static string describe(Hit hit) {
    Dictionary<string, string> f = hit.Fields;
    return f["t"] + " " + (f.GetValueOrDefault("ea") ?? f.GetValueOrDefault("cd") ?? f["utc"] + "/" + f["utv"]);
  }

  [Fact]
  public void InitRefusesBadFieldsAndHitsKeepTheLastGoodInit() {
    // A version 4 UUID: the third group starts with 4 and the fourth with 8, 9, a or b.
    Assert.Matches("^[0-9a-f]{8}-[0-9a-f]{4}-4[0-9a-f]{3}-[89ab][0-9a-f]{3}-[0-9a-f]{12}$", playerId);
    string log;
    List<Hit> hits = send(() => {
      // Both inits are refused: the first for its empty tracking id, the second for its player id.
      // The share hit below still carries the constructor's UA-1-1 and Game.
      HogAnalytics.init("Other", "2.0", playerId, "");
      HogAnalytics.init("Other", "2.0", "not-a-uuid", "UA-2-2");
      HogAnalytics.share();
    }, out log);

    Assert.Contains("You must specify a value for all init fields.", log);
    Assert.Contains("Your PlayerID is not in a RFC4122 V4 UUID format.", log);
    Hit hit = Assert.Single(hits);
    has(hit, "v=1", "tid=UA-1-1", "cid=" + playerId, "an=Game", "av=1.0", "t=event", "ec=Social", "ea=Share");
    Assert.Equal("Mozilla/5.0 (UnityEditor;" + SystemInfo.operatingSystem + ") AppleWebKit/537.31 (KHTML, like Gecko) Unity", hit.UserAgent);
  }

  [Fact]
  public void EventsCarryLabelValueAndCustomDimensions() {
    string log;
    List<Hit> hits = send(() => {
      // The difficulty set here reappears as cd3 on the next hit, although wrongItemUsed is not
      // given it.
      HogAnalytics.switchProfile(2, "Hard");
      HogAnalytics.wrongItemUsed("Attic", "Key", "Door");
      HogAnalytics.addProfile(3);
    }, out log);

    Assert.Equal(3, hits.Count);
    has(hits[0], "ec=Menu", "ea=Profile.Switch", "el=", "ev=2", "cd3=Hard");
    has(hits[1], "ec=Scene", "ea=Item.Used.InError", "el=Key", "cd1=Attic", "cd2=Key", "cd3=Hard", "cd4=Door");
    has(hits[2], "ec=Menu", "ea=Profile.Add", "el=", "ev=3");

    hits = send(() => {
      // A null difficulty leaves cd3 empty on later hits.
      HogAnalytics.switchProfile(1, null);
      HogAnalytics.collectJournalNote("Map");
    }, out log);
    Assert.Equal(2, hits.Count);
    has(hits[1], "ea=Collect.Note", "cd2=Map", "cd3=");
  }

  [Fact]
  public void ScenesAreTimedAndEndSessionSendsEveryOpenTimer() {
    string log;
    List<Hit> hits = send(() => {
      HogAnalytics.startScene("Attic", "Hard");
      HogAnalytics.endScene("Attic", "Hard", true);
      HogAnalytics.startScene("Cellar", "Hard");
      HogAnalytics.endScene("Cellar", "Hard", false);
    }, out log);
    // Each scene gives four hits. Ending with false turns Scene.End into Scene.Skipped and renames
    // the timing.
    Assert.Equal(new[] {
      "event Scene.Start", "appview Scene.Attic", "event Scene.End", "timing Scene/TimeInScene",
      "event Scene.Start", "appview Scene.Cellar", "event Scene.Skipped", "timing Scene/SceneSkippedAfter"
    }, hits.Select(describe));
    has(hits[3], "cd1=Attic", "cd3=Hard");
    Assert.True(int.Parse(hits[3].Fields["utt"]) >= 0);

    // Ending a label that was never started logs a message and still sends the end event, but no
    // timing hit.
    hits = send(() => HogAnalytics.endScene("Nowhere", "Hard", true), out log);
    Assert.Contains("Attempted to end time tracking on an invalid label.", log);
    Assert.Equal(new[] { "event Scene.End" }, hits.Select(describe));

    // These run outside send, so their own hits are cleared. endSession then sends one timing for
    // each timer still open, and the order is sorted because arrival order is not fixed.
    HogAnalytics.startSession("Easy");
    HogAnalytics.openJournal("Attic");
    hits = send(HogAnalytics.endSession, out log);
    Assert.Equal(new[] { "timing Journal/DurationOpen", "timing Session/Duration" }, hits.Select(describe).OrderBy(d => d));
  }

  [Fact]
  public void PurchaseSendsOneHitPerItemThenTheTotal() {
    string log;
    List<Hit> hits = send(() => HogAnalytics.purchase("T1", "USD", new List<HogAnalytics.StoreItem> {
      new HogAnalytics.StoreItem { name = "Hints", category = "Pack", sku = "hint5", price = 0.99m },
      new HogAnalytics.StoreItem { name = "Bonus", category = "Story", sku = "bonus", price = 1.99m }
    }), out log);

    Assert.Equal(3, hits.Count);
    has(hits[0], "t=item", "ti=T1", "in=Hints", "ip=0.99", "iq=1", "ic=hint5", "iv=Pack", "cu=USD");
    has(hits[1], "t=item", "in=Bonus", "ip=1.99");
    has(hits[2], "t=transaction", "ti=T1", "tr=2.98", "cu=USD");
  }

  [Fact]
  public void OfflineHitsWaitAndGoOutWithTheirQueueTime() {
    string log;
    // Reset in finally so that later tests are online again.
    Application.internetReachability = NetworkReachability.NotReachable;
    try {
      Assert.Empty(send(() => HogAnalytics.skipTutorialStep("Intro"), out log));
    } finally {
      Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }
    // The queued hit waits at least 50 ms, which the qt check below depends on.
    Thread.Sleep(50);

    // With the extra true, the log is expected to show each request and its headers.
    HogAnalytics.init("Game", "1.0", playerId, "UA-1-1", true);
    List<Hit> hits = send(HogAnalytics.requestRating, out log);
    Assert.Equal(2, hits.Count);
    has(hits[0], "ea=Step.Skip", "el=Intro");
    Assert.True(double.Parse(hits[0].Fields["qt"]) >= 50);
    has(hits[1], "ea=Rating.Request");
    Assert.Contains("Sent New Analytics Request", log);
    Assert.Contains("Header - User-Agent : Mozilla/5.0 (UnityEditor;", log);
  }

  [Fact]
  public void FailedRequestIsLogged() {
    // Binding to port 0 and stopping at once yields a port that nothing listens on, so the proxied
    // request fails. The real proxy is restored afterwards.
    TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
    closed.Start();
    int port = ((IPEndPoint)closed.LocalEndpoint).Port;
    closed.Stop();
    IWebProxy proxy = HttpClient.DefaultProxy;
    HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
    string log;
    try {
      send(HogAnalytics.share, out log);
    } finally {
      HttpClient.DefaultProxy = proxy;
    }
    Assert.Contains("Analytics Error: ", log);
  }
}
