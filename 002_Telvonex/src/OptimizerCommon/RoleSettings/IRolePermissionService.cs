/*
 * Lists security actions, optionally only permanent ones, and reports whether a Feature is
 * enabled.
 */
using System.Collections.Generic;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    internal interface IRolePermissionService
    {
        List<SecurityAction> GetSecurityActions(bool onlyPermanentActions);
        bool IsFeatureEnabled(Feature feature);
    }
}
