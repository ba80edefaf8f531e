/*
 * Carries a license plate list as event data, held in a read-only property set once by the
 * constructor.
 */
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.LpTab.Menu
{
  internal class LpListChangedEventArgs : EventArgs
  {
    public LpListChangedEventArgs(LicensePlateList list)
    {
      List = list;
    }

    public LicensePlateList List { get; }
  }
}
