/*
 * Fixed ids for each data source type. Every read builds a new Guid, and Guids compare equal by
 * value.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    internal class DataSourceTypeIds
    {
        public static Guid Unknown => Guid.Empty;

        public static Guid Camera => new Guid("86D8A43C-E7F8-4FEE-A4A4-CF4D0485046B");

        public static Guid MetadataDevice => new Guid("31641886-681F-4232-B41E-A53A46DFB3E4");

        public static Guid AoaScenario => new Guid("774B5C3B-D380-455D-9EA7-C18071C5608C");
    }
}
