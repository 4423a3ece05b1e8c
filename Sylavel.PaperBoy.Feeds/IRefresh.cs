/*
 * Single-method contract for objects that reload their contents on demand, such as
 * FeedBaseCollection.
 */
namespace Sylavel.PaperBoy.Feeds
{
  public interface IRefresh {
    void Refresh();
  }
}
