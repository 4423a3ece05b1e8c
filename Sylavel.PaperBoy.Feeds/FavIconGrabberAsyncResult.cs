/*
 * Implements IAsyncResult for FavIconGrabber. It holds the caller's callback and state, a
 * manual-reset event and the found stream. Complete stores the stream, marks the operation done
 * and signals the event so EndGetFavIcon wakes, then queues the callback on a thread-pool thread.
 * Completion is always reported as not synchronous.
 */
using System;
using System.IO;
using System.Threading;

namespace Sylavel.PaperBoy.Feeds {

  public class FavIconGrabberAsyncResult : IAsyncResult {

    /// <summary>
    /// A manual-reset event stays signalled, so a wait that starts after completion returns at
    /// once.
    /// </summary>
    private ManualResetEvent _event;
    private bool _completed;
    private Stream _image;

    public FavIconGrabberAsyncResult(AsyncCallback callback, Object state) {
      this.callback = callback;
      this.state = state;

      _event = new ManualResetEvent(false);
    }

    // Fields set at construction which never change while
    // operation is pending
    private AsyncCallback callback;
    private Object state;

    #region IAsyncResult Members

    object IAsyncResult.AsyncState {
      get { return state; }
    }

    WaitHandle IAsyncResult.AsyncWaitHandle {
      get { return _event; }
    }

    bool IAsyncResult.CompletedSynchronously {
      get { return false; }
    }

    bool IAsyncResult.IsCompleted {
      get { return _completed; }
    }

    internal Stream Image {
      get { return _image; }
    }

    /// <summary>
    /// image is null when every probed directory failed.
    /// </summary>
    internal void Complete(Stream image) {
      _image = image;
      _completed = true;
      _event.Set();

      if (callback != null)
        // Perform the callback on a ThreadPool thread
        ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteCallBack), this);
    }

    private void ExecuteCallBack(object asyncResult) {
      FavIconGrabberAsyncResult result = (FavIconGrabberAsyncResult)asyncResult;
      result.callback(this);
    }

    #endregion
  }
}
