/*
 * Declares the selection-state enum and the handler signatures for folder-change and item
 * double-click events.
 */
namespace Syriren.V2v.SelfControl {
  public enum SelectionState {
    Unselected,
    Selected,
  }

  public delegate void ParentFolderChangedEventHandler(object sender, ParentFolderChangedEventArgs e);

  public delegate void ItemDoubleClickEventHandler(object sender, ItemDoubleClickEventArgs e);
}
