// Stand-in for Google Analytics' Measurement Protocol collection endpoint, which these machines cannot
// reach: it listens on this machine's loopback address, takes POST /collect (also in the absolute form
// that a proxied request uses), keeps and prints each hit's form fields on one line and answers 200.
// Anything else gets 404. Run it with: dotnet run --project stubs/GaCollect -- PORT
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GaCollect {
  public class Hit {
    public string UserAgent;
    public Dictionary<string, string> Fields;
  }

  public class CollectServer {
    public readonly ConcurrentQueue<Hit> Hits = new ConcurrentQueue<Hit>();
    private readonly WebApplication _app;

    public CollectServer(int port) {
      WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
      builder.Logging.ClearProviders();
      builder.WebHost.UseUrls("http://127.0.0.1:" + port);
      _app = builder.Build();
      _app.Run(collect);
    }

    // The address it listens on, with the port chosen when 0 was asked for.
    public string Url {
      get { return _app.Urls.First(); }
    }

    public Task StartAsync() {
      return _app.StartAsync();
    }

    private async Task collect(HttpContext context) {
      if (context.Request.Method != "POST" || context.Request.Path != "/collect") {
        context.Response.StatusCode = 404;
        return;
      }
      IFormCollection form = await context.Request.ReadFormAsync();
      Hit hit = new Hit();
      hit.UserAgent = context.Request.Headers.UserAgent;
      hit.Fields = form.ToDictionary(field => field.Key, field => field.Value.ToString());
      Hits.Enqueue(hit);
      Console.WriteLine("hit: " + string.Join(" ", hit.Fields.Select(field => field.Key + "=" + field.Value)));
    }

    public static void Main(string[] args) {
      CollectServer server = new CollectServer(int.Parse(args[0]));
      server.StartAsync().Wait();
      Console.WriteLine("GaCollect listening on " + server.Url + "/collect");
      server._app.WaitForShutdown();
    }
  }
}
