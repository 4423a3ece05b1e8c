// Stand-in for the Windows RSS Platform (Microsoft.Feeds.Interop): an enumeration of folders,
// feeds or items, read from the store when it was asked for.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Feeds.Interop {
  internal class FeedsEnum : IFeedsEnum {
    private readonly List<object> list;

    internal FeedsEnum(List<object> list) {
      this.list = list;
    }

    public int Count {
      get { return list.Count; }
    }

    public object Item(int index) {
      return list[index];
    }

    public IEnumerator GetEnumerator() {
      return list.GetEnumerator();
    }
  }
}
