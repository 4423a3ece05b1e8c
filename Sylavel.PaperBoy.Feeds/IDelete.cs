/*
 * Contract for objects that remove themselves from their store. FeedFolder deletes its interop
 * folder.
 */
namespace Sylavel.PaperBoy.Feeds {
  public interface IDelete {
    void Delete();
  }
}
