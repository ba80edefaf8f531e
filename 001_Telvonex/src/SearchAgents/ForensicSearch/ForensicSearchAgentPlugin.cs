/*
 * Registers the forensic search agent with the search framework. Init builds the filter category
 * from the forensic filter list, and CreateSearchDefinition wraps each search scope in a
 * ForensicSearchDefinition. Both methods send exceptions to the tracker instead of throwing, so a
 * failed Init leaves the category null and a failed creation returns null.
 */
using System;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.ForensicSearch
{
	public class ForensicSearchAgentPlugin : SearchAgentPlugin
	{
		private SearchFilterCategory searchFilterCategory;

		public override Guid Id
		{
			get { return new Guid("1FB0CCF8-BBC1-4AE2-93E3-9E0B34CE57F9"); }
			// The setters are empty, so the base class cannot replace Id, Name or
			// SearchFilterCategory.
			protected set { }
		}

		[Localizable(false)]
		public override string Name
		{
			get { return "TelvonexForensicSearchAgentPlugin"; }
			protected set { }
		}

		public override SearchFilterCategory SearchFilterCategory
		{
			get { return searchFilterCategory; }
			protected set { }
		}


		public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
		{
			try
			{
				return new ForensicSearchDefinition(searchScope);
			}
			catch (Exception e)
			{
				Tracker.Instance.TrackException(e);
			}
			return null;
		}

		public override void Init()
		{
			try
			{
				var forensicSearchFilters = ForensicSearchFilterList.GetList().ToArray();
				searchFilterCategory = new OtherSearchFilterCategory(Resources.FsAgentDisplayName,
					Resources.Optimizer, forensicSearchFilters);
			}
			catch (Exception e)
			{
				Tracker.Instance.TrackException(e);
			}
		}
	}
}
