/*
 * Records, for one provider ID and column key pair, which colour has been assigned to each column
 * value.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
  internal class ColumnPalette
  {
    public ColumnPalette(Guid providerId, String columnKey)
    {
      ProviderId = providerId;
      ColumnKey = columnKey;
    }

    public Guid ProviderId { get; }
    public String ColumnKey { get; }

    /// <summary>
    /// Keys are the column values as objects, so lookups depend on those values' own equality.
    /// </summary>
    public Dictionary<Object, ThemedColor> UsedColors { get; } = [];
  }
}
