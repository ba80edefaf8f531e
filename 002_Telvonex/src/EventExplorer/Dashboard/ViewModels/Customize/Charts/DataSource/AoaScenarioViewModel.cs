/*
 * Holds one AOA scenario with two mutually exclusive selection flags, positive and negative.
 * Setting either flag to true clears the other through its own setter. Every actual change raises
 * SelectionChanged and re-announces the computed IsSelected. IsNegativeSelectionSupported is only
 * stored here and does not limit the setters.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts.DataSource
{
	internal class AoaScenarioViewModel : ObservableObject
	{
		private bool isSelectedPositive;

		private bool isSelectedNegative;

		public AoaScenario Scenario { get; }

		public bool IsNegativeSelectionSupported { get; }

		public bool IsSelected => IsSelectedPositive || IsSelectedNegative;

		public bool IsSelectedPositive
		{
			get
			{
				return isSelectedPositive;
			}
			set
			{
				if (SetProperty(ref isSelectedPositive, value, "IsSelectedPositive"))
				{
					// Clearing the negative flag runs its setter, which raises its own
					// SelectionChanged. Switching from negative to positive therefore raises
					// SelectionChanged twice.
					if (isSelectedPositive && isSelectedNegative)
					{
						IsSelectedNegative = false;
					}
					this.SelectionChanged?.Invoke(this, EventArgs.Empty);
					OnPropertyChanged("IsSelected");
				}
			}
		}

		public bool IsSelectedNegative
		{
			get
			{
				return isSelectedNegative;
			}
			set
			{
				if (SetProperty(ref isSelectedNegative, value, "IsSelectedNegative"))
				{
					if (isSelectedPositive && isSelectedNegative)
					{
						IsSelectedPositive = false;
					}
					this.SelectionChanged?.Invoke(this, EventArgs.Empty);
					OnPropertyChanged("IsSelected");
				}
			}
		}

		public event EventHandler SelectionChanged;

		public AoaScenarioViewModel(AoaScenario scenario, bool isNegativeSelectionSupported, bool? isSelectedNegative = null)
		{
			Scenario = scenario;
			IsNegativeSelectionSupported = isNegativeSelectionSupported;
			// With no value, both flags stay false. Events raised here happen before anyone can
			// subscribe.
			if (isSelectedNegative.HasValue)
			{
				IsSelectedPositive = !isSelectedNegative.Value;
				IsSelectedNegative = isSelectedNegative.Value;
			}
		}
	}
}
