/*
 * Report option for the front page, which defaults to true unless the constructor sets it.
 */
namespace Telvonex.OptimizerCommon.Util.Reports
{
	internal class ReportSettings
	{
		public ReportSettings()
		{
		}

		public ReportSettings(bool useFrontPage)
		{
			UseFrontPage = useFrontPage;
		}

		public bool UseFrontPage { get; } = true;
	}
}
