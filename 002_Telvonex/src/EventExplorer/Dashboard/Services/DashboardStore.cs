using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;

namespace Telvonex.EventExplorer.Dashboard.Services
{
	///<summary>
	///Stores the configuration of management client dashboards.
	///</summary>
	///<remarks>
	///This uses the same persistence as management client dashboards to retain easy access when migrating to XProtect
	///Our implementation is specific to ECM and will be ignored by the management client dashboards.
	///</remarks>
	internal class DashboardStore : MilestoneItemStoreService<DashboardDescriptionCollection>
	{
		/// <summary>
		/// Created lazily on the first read of Instance and shared by every later caller; the
		/// getter takes no lock.
		/// </summary>
		static IObjectStoreService<DashboardDescriptionCollection> instance;

		/// <summary>
		/// The fixed Guid keys the persisted item, so the dashboards are found again on every
		/// start.
		/// </summary>
		DashboardStore() : base(new Guid("70782C4C-3B7B-4BAC-BCF9-0125DF677623"), true)
		{
		}

		/// <summary>
		///Singleton instance of this Milestone item settings storage.
		///</summary>
		public static IObjectStoreService<DashboardDescriptionCollection> Instance
		{
			get
			{
				if (instance == null)
				{
					// In offline mode nothing can be persisted, so keep the dashboards in memory
					//
					var isOffline = VideoOS.Platform.EnvironmentManager.Instance.SmartClientInOfflineMode;
					if (isOffline)
					{
						Log.Warn("Dashboard store in non-persistent mode");
						instance = new MemoryObjectStoreService<DashboardDescriptionCollection>();
					}
					else
					{
						instance = new DashboardStore();
					}
					
					// Runs once, right after the store is chosen, so even the in-memory store
					// starts with this user's default dashboards.
					InitDefaultDashboards();
				}
				return instance;
			}
		}

		/// <summary>
		/// Recreate default dashboards for operators that don't exist because of schema migration.
		/// </summary>
		static void InitDefaultDashboards()
		{
			// Loads, changes and saves the whole collection in one go; dashboards of other owners
			// are written back unchanged.
			var collection = instance.Load();
			var userIdentities = collection.Dashboards
				.Select(d => d.OwnerIdentity)
				.Distinct()
				.ToList();

			// An empty owner list next to existing dashboards means data written before owners
			// were tracked. Seeding the list from the dashboard owners stops those users from
			// being given a second set of defaults.
			if (collection.OwnerIdentities.Count == 0 && userIdentities.Count > 0)
			{
				// Users were already creating dashboards in the previous version
				// add them to the list so we don't do this again
				//
				collection.OwnerIdentities.AddRange(userIdentities);
			}

			// if the current user has no dashboards stored yet, create the default ones
			//
			if (!collection.OwnerIdentities.Contains(DashboardDescription.CurrentOwnerIdentity))
			{
				// Passing isStatic false gives this user's defaults new ids of their own; they reach
				// the store through the single Save below.
				var dashboards = new DefaultDashboards().GetDefaultDashboards(isStatic: false);
				collection.Dashboards.AddRange(dashboards);
				// Recording the owner means the defaults are created once per user. Dashboards the
				// user later deletes are not brought back.
				collection.OwnerIdentities.Add(DashboardDescription.CurrentOwnerIdentity);
			}
			else
			{
				// Default dashboards from an earlier version still carry their legacy ids.
				// Detect those ids among this user's dashboards and regenerate the objects,
				// preserving the rest of the dashboard content.
				//
				// 'Operator view' had B78245A3-C3C2-48D7-A111-5B2EC4FA81BF and 'Admin view' had 7B1B7550-01E5-4BCB-9F31-D9D5ADAD2606
				// 
				var current = DashboardDescription.CurrentOwnerIdentity;
				var oldOperator = new Guid("B78245A3-C3C2-48D7-A111-5B2EC4FA81BF");
				var oldAdmin = new Guid("7B1B7550-01E5-4BCB-9F31-D9D5ADAD2606");

				// Only the current user's copy is repaired. Other owners keep their legacy ids
				// until they run this themselves.
				var legacyOperatorDash = collection.Dashboards
					.Where(d => d.OwnerIdentity == current)
					.FirstOrDefault(d => d.Id == oldOperator);

				var legacyAdminDash = collection.Dashboards
					.Where(d => d.OwnerIdentity == current)
					.FirstOrDefault(d => d.Id == oldAdmin);

				if (legacyOperatorDash != null)
				{
					Log.Debug("Repairing legacy operator view...");
					var repaired = RepairMyDefaultDashboard(legacyOperatorDash, DashboardType.OperatorView);
					// The repaired copy is added before the legacy one is removed. Both are found
					// by reference, so the order does not affect the result.
					collection.Dashboards.Add(repaired);
					collection.Dashboards.Remove(legacyOperatorDash);
				}

				if (legacyAdminDash != null)
				{
					Log.Debug("Repairing legacy admin view...");
					var repaired = RepairMyDefaultDashboard(legacyAdminDash, DashboardType.AdminView);
					collection.Dashboards.Add(repaired);
					collection.Dashboards.Remove(legacyAdminDash);
				}
			}

			instance.Save(collection);
		}

		static DashboardDescription RepairMyDefaultDashboard(DashboardDescription description, DashboardType type)
		{
			// default(Guid) drops the legacy id, so the dashboard is not matched as legacy on the
			// next run. The type passed in replaces the stored one, while name, charts, layout,
			// sharing and admin flag are kept.
			return new DashboardDescription(
				default(Guid),
				description.Name,
				description.Description,
				type,
				description.Charts,
				description.Layout,
				description.SharedWith,
				description.IsAdminOnly);
		}
	}
}
