/*
 * ObservableCollection whose notifications can be muted. While DeferRefresh is true, property and
 * collection change events are dropped. StartDeferRefresh sets the flag and returns a token.
 * Disposing the token clears the flag and, if asked to, raises Count, Item[] and a Reset so
 * listeners resynchronise in a single step.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Sylavel.PaperBoy.Feeds {

  public class ObservableCollectionEx<T> : ObservableCollection<T> {
    protected override void OnPropertyChanged(PropertyChangedEventArgs e) {
      // Events raised during deferral are discarded, not queued for later.
      if (!_deferRefresh)
        base.OnPropertyChanged(e);
    }
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
      if (!_deferRefresh)
        base.OnCollectionChanged(e);
    }

    private bool _deferRefresh;

    public bool DeferRefresh {
      get { return _deferRefresh; }
      set { _deferRefresh = value; }
    }

    public IDisposable StartDeferRefresh(bool raiseEvents) {
      DeferRefresh = true;
      return new Disp(this, raiseEvents);
    }

    protected class Disp : IDisposable {

      private ObservableCollectionEx<T> parent;
      private readonly bool raiseEvents;

      public Disp(ObservableCollectionEx<T> parent, bool raiseEvents) {
        this.parent = parent;
        this.raiseEvents = raiseEvents;
      }

      /// <summary>
      /// Deferrals are not counted, so disposing any token turns notifications back on, even inside
      /// an outer deferral.
      /// </summary>
      void IDisposable.Dispose() {
        parent.DeferRefresh = false;
        if (raiseEvents) {
          parent.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
          parent.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
          // A Reset is needed because the individual changes made during deferral were never
          // reported.
          parent.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
      }
    }
  }
}
