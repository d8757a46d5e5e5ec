/*
 * Selects whether a file viewer allows extended or only single selection.
 */
namespace Syriren.V2v.SelfControl {
	public enum FileViewerSelectionMode { Extended, Single };
}
