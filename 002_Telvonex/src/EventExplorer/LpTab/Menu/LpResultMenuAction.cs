/*
 * Describes a menu action on a plate result by pairing an action type with that result. The
 * subclass adds a target list and its list type, and every value is fixed at construction.
 */
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.EventExplorer.Client;

namespace Telvonex.EventExplorer.LpTab.Menu
{
  internal class LpResultMenuAction
  {
    public LpResultMenuAction(LpResultActionType type, LPResult lPResult)
    {
      Type = type;
      LPResult = lPResult;
    }

    public LpResultActionType Type { get; }
    public LPResult LPResult { get; }
  }

  internal class LpResultMenuListAction : LpResultMenuAction
  {
    /// <summary>
    /// When a caller omits listType, the action targets WhiteList.
    /// </summary>
    public LpResultMenuListAction(LpResultActionType type, LPResult lPResult, LicensePlateList list, LicensePlateListType listType = LicensePlateListType.WhiteList) : base(type, lPResult)
    {
      List = list;
      ListType = listType;
    }

    public LicensePlateList List { get; }
    internal LicensePlateListType ListType { get; }
  }
}
