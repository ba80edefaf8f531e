/*
 * A three-state setting whose default, NotSet, stays distinct from an explicit Enable or Disable.
 */
namespace Telvonex.OptimizerCommon
{
    internal enum NotificationSetting { NotSet, Enable, Disable }
}
