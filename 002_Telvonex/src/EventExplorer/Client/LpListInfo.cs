/*
 * Holds, unchanged after construction, the name, type, id and optional owner and comment of a
 * license plate list.
 */
using System;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;

namespace Telvonex.EventExplorer.Client
{
    internal class LpListInfo
    {

        /// <summary>
        /// Owner and comment default to null when the caller omits them.
        /// </summary>
        public LpListInfo(Guid id, String listName, LicensePlateListType listType, String owner = null, String comment = null)
        {
            ListName = listName;
            ListType = listType;
            Id = id;
            Owner = owner;
            Comment = comment;
        }

        public String ListName { get; }

        public LicensePlateListType ListType { get; }

        public Guid Id { get; }

        public String Owner { get;  }

        public String Comment { get; }
    }
}
