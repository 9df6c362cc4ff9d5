// Stand-in for the Unity engine's web requests: a form posted for real with HttpClient, whose default
// proxy follows the http_proxy setting.
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
  public class WWWForm {
    private readonly StringBuilder _body = new StringBuilder();

    public void AddField(string fieldName, string value) {
      if (_body.Length > 0) {
        _body.Append('&');
      }
      _body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
    }

    public byte[] data {
      get { return Encoding.ASCII.GetBytes(_body.ToString()); }
    }

    public Hashtable headers {
      get {
        Hashtable headers = new Hashtable();
        headers["Content-Type"] = "application/x-www-form-urlencoded";
        return headers;
      }
    }
  }

  public class WWW {
    private readonly Task _request;

    // Null after a 2xx answer, else the status or what went wrong.
    public string error { get; private set; }

    public WWW(string url, byte[] postData, Hashtable headers) {
      HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
      request.Content = new ByteArrayContent(postData);
      foreach (DictionaryEntry header in headers) {
        string name = header.Key.ToString();
        string value = Convert.ToString(header.Value);
        if (!request.Headers.TryAddWithoutValidation(name, value)) {
          request.Content.Headers.TryAddWithoutValidation(name, value);
        }
      }
      _request = send(request);
    }

    // A client per request, so that each one takes HttpClient.DefaultProxy as it is set now.
    private async Task send(HttpRequestMessage request) {
      try {
        using (HttpClient client = new HttpClient())
        using (HttpResponseMessage response = await client.SendAsync(request)) {
          if (!response.IsSuccessStatusCode) {
            error = (int)response.StatusCode + " " + response.ReasonPhrase;
          }
        }
      } catch (Exception e) {
        error = e.Message;
      }
    }

    internal void Wait() {
      _request.Wait();
    }
  }
}
