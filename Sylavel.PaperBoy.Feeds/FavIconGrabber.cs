/*
 * Looks up a site's favicon.ico asynchronously by walking up the path of a given URI.
 * BeginGetFavIcon creates the async result and sends the first probe. Each failed probe's
 * callback, OnGetResponse, cuts one more path segment and tries again. The walk ends when a probe
 * returns a usable response, whose stream completes the result, or when no path is left, which
 * completes it with null. EndGetFavIcon blocks on the result's wait handle and returns that
 * stream.
 */
using System;
using System.IO;
using System.Net;

namespace Sylavel.PaperBoy.Feeds {
  public class FavIconGrabber {
    public IAsyncResult BeginGetFavIcon(Uri uri, AsyncCallback callback, Object state) {
      FavIconGrabberAsyncResult result = new FavIconGrabberAsyncResult(callback, state);
      // With skip 0 only the last segment is cut, so a page at /a/b.html is probed as
      // /a/favicon.ico.
      TryDirectory(uri, result, 0);
      return result;
    }

    public Stream EndGetFavIcon(IAsyncResult ar) {
      if (!(ar is FavIconGrabberAsyncResult))
        throw new ArgumentException("ar");

      ar.AsyncWaitHandle.WaitOne();
      return ((FavIconGrabberAsyncResult)ar).Image;
    }

    private void TryDirectory(Uri uri, FavIconGrabberAsyncResult result, int skip) {
      UriBuilder ub = new UriBuilder(uri);
      // The query is cleared so that a '/' inside it is not taken for a path separator.
      ub.Query = string.Empty;

      string directoryUri = ub.ToString();

      for (int i = 0; i <= skip; i++) {
        int indexOf = directoryUri.LastIndexOf('/');
        if (indexOf < 8) {
          result.Complete(null);
          return;
        }

        directoryUri = directoryUri.Substring(0, indexOf);
      }

      string u = directoryUri + "/favicon.ico";

      // Creo la richiesta
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(u);
      request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0;)";
      request.BeginGetResponse(new AsyncCallback(OnGetResponse), new RequestState(result, request));
    }

    private void OnGetResponse(IAsyncResult ar) {
      RequestState stateDati = (RequestState)ar.AsyncState;

      try {
        HttpWebResponse response = (HttpWebResponse)stateDati.Request.EndGetResponse(ar);
        // A 200 response whose content type contains text/html counts as a miss, like any other
        // status.
        if (response.StatusCode == HttpStatusCode.OK && response.ContentType.IndexOf("text/html") < 0) {
          stateDati.Result.Complete(response.GetResponseStream());
          return;
        }
        // Rejected responses are closed here. The accepted one stays open because its stream goes
        // to the caller.
        response.Close();
      }
      catch (WebException e) {
        if (e.Response != null)
          e.Response.Close();
      }

      // The request URI ends in /favicon.ico, so skip 1 drops that name and one more directory:
      // /a/favicon.ico becomes /favicon.ico.
      TryDirectory(stateDati.Request.RequestUri, stateDati.Result, 1);
    }

    internal class RequestState {
      internal readonly FavIconGrabberAsyncResult Result;
      internal readonly HttpWebRequest Request;

      public RequestState(FavIconGrabberAsyncResult result, HttpWebRequest request) {
        Result = result;
        Request = request;
      }
    }
  }
}
