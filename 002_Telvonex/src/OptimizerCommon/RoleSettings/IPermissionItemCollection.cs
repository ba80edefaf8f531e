/*
 * Holds items of one kind identified by Guid, with the security actions that apply to them and a
 * check of one item's permission for one action.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    internal interface IPermissionItemCollection
    {
        Guid ItemKind { get; }
        IReadOnlyList<SecurityAction> Actions { get; }
        IReadOnlyList<Item> GetItems();
        bool HasPermission(Guid id, string actionId);
        Item Add(Guid id, string name);
        void Remove(Guid id);
    }
}
