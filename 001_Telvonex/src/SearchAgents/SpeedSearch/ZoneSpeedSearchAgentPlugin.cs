using System;
using System.Linq;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.SpeedSearch
{
	/// <summary>
	/// This class is the entry point for the Telvonex Speed Search Agent Plugin, which allows users to search for objects by their speed in monitored zones.
	/// The methods in this class provide settings used in the client UI as well as search capabilities.
	/// </summary>
	public class ZoneSpeedSearchAgentPlugin : SearchAgentPlugin
	{
		private SearchFilterCategory searchFilterCategory;

		/// <summary>
		/// Fixed identity: the same Guid is returned on every call and the setter ignores values.
		/// </summary>
		public override Guid Id
		{
			get => new Guid("DA861465-8770-4F0F-8D21-EAE39477F298");
			protected set { }
		}

		[System.ComponentModel.Localizable(false)]
		public override string Name
		{
			get => "TelvonexSpeedSearchAgentPlugin";
			protected set { }
		}

		/// <summary>
		/// Null until Init has run, and it stays null if Init fails.
		/// </summary>
		public override SearchFilterCategory SearchFilterCategory
		{
			get => this.searchFilterCategory;
			protected set { }
		}

		public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
		{
			try
			{
				return new ZoneSpeedSearchDefinition(searchScope);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
				// Returning null lets the client carry on without this search instead of crashing
				// it; the exception is still recorded.
				return null;
			}
		}

		public override void Init()
		{
			try
			{
				// Reading FilterList here triggers its one-time numbering.
				var filterDefinitions = ZoneSpeedSearchData.FilterList;
				this.searchFilterCategory = new OtherSearchFilterCategory(Resources.SpeedSearchAgentDisplayName, Resources.Optimizer, filterDefinitions.ToArray());
			}		
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}
    }
}
