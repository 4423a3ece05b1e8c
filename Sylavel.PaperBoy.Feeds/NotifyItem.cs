/*
 * Base for bindable objects: raises PropertyChanged by name, copying the handler first so it can't
 * become null between the test and the call.
 */
using System.ComponentModel;

namespace Sylavel.PaperBoy.Feeds {
  public abstract class NotifyItem : INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName) {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
