namespace Telvonex.EventExplorer.LpTab.Menu
{
  /// <summary>
  /// The kind of a result menu action. Nothing creates an action yet, so no kind is named.
  /// </summary>
  internal enum LpResultActionType
  {
  }
}
