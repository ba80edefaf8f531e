// Stand-in for the video management client: its search workspace, as a command line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.StandIn;

namespace ClientHost
{
    /// <summary>
    /// search &lt;agent&gt; --cameras &lt;name,name&gt; --from &lt;time&gt; --to &lt;time&gt;
    ///        [--plate &lt;text&gt;] [--filter &lt;filter name&gt;=&lt;value&gt; ...] [--report]
    /// A filter is named as the agent shows it, with or without its number ("6. Model" or
    /// "Model"). The agent is named by a word of its name or class (e.g. "lpv", "container", "forensic",
    /// "speed"). A filter's value is
    /// text, a number, "low-high", or item names separated by commas, as the filter takes it;
    /// the same filter may be given more than once. Each result is printed with its title, time,
    /// camera and properties. With --report all results are selected and the search toolbar's
    /// button for the agent is pressed; the notifications it shows are printed.
    /// </summary>
    internal static class SearchCommand
    {
        public static int Run(PluginDefinition definition, string[] args, TextWriter output)
        {
            if (args.Length == 0)
            {
                output.WriteLine("Agents: " + string.Join(", ", definition.SearchAgentPlugins.Select(a => a.Name)));
                return 2;
            }
            var agent = definition.SearchAgentPlugins.FirstOrDefault(a => (a.Name + " " + a.GetType().Name).IndexOf(args[0], StringComparison.OrdinalIgnoreCase) >= 0);
            if (agent == null)
            {
                output.WriteLine($"No agent '{args[0]}'. Agents: " + string.Join(", ", definition.SearchAgentPlugins.Select(a => a.Name)));
                return 2;
            }
            var options = new Dictionary<string, List<string>>();
            for (int i = 1; i < args.Length; i++)
            {
                var key = args[i].TrimStart('-');
                if (!options.ContainsKey(key))
                {
                    options[key] = new List<string>();
                }
                if (i + 1 < args.Length && !args[i + 1].StartsWith("--"))
                {
                    options[key].Add(args[++i]);
                }
            }

            var cameraNames = options.TryGetValue("cameras", out var c) ? c.SelectMany(n => n.Split(',')).Select(n => n.Trim()).ToList() : new List<string>();
            var allCameras = Configuration.Instance.GetItemsByKind(Kind.Camera);
            var cameras = cameraNames.Count == 0 ? allCameras : allCameras.Where(i => cameraNames.Contains(i.Name, StringComparer.OrdinalIgnoreCase)).ToList();
            var from = ParseTime(options, "from", DateTime.UtcNow.AddDays(-1));
            var to = ParseTime(options, "to", DateTime.UtcNow);

            agent.Init();
            var searchDefinition = agent.CreateSearchDefinition(HostSide.NewSearchScope());
            if (options.TryGetValue("plate", out var plates))
            {
                HostSide.SetLicensePlates(searchDefinition, plates);
            }
            var filters = HostSide.GetFilters(agent.SearchFilterCategory).ToList();
            foreach (var group in (options.TryGetValue("filter", out var f) ? f : new List<string>()).GroupBy(v => v.Split('=')[0].Trim(), StringComparer.OrdinalIgnoreCase))
            {
                var filter = filters.FirstOrDefault(x => string.Equals(x.Name, group.Key, StringComparison.OrdinalIgnoreCase)
                    || x.Name.EndsWith(" " + group.Key, StringComparison.OrdinalIgnoreCase));
                if (filter == null)
                {
                    output.WriteLine($"No filter '{group.Key}'. Filters: " + string.Join(", ", filters.Select(x => x.Name)));
                    return 2;
                }
                var values = group.Select(v => CreateValue(filter, v.Substring(v.IndexOf('=') + 1).Trim())).ToList();
                HostSide.SetFilterValues(searchDefinition, filter, values);
            }

            var found = new List<SearchResultData>();
            HostSide.Search(searchDefinition, Guid.NewGuid(), from, to, cameras, default(SearchSortOrder),
                results =>
                {
                    foreach (var result in results)
                    {
                        found.Add(result);
                        output.WriteLine($"{result.Title} | {result.TriggerTime.ToUniversalTime():yyyy-MM-dd HH:mm:ss}Z | {result.Item?.Name}");
                        foreach (var property in result.GetCachedPropertiesAsync().Result)
                        {
                            output.WriteLine($"    {property.Title}: {property.Value}");
                        }
                    }
                },
                error => output.WriteLine("Error: " + error.Message),
                CancellationToken.None);
            output.WriteLine($"{found.Count} results");
            if (options.ContainsKey("report"))
            {
                Report(definition, agent, found, output);
            }
            searchDefinition.Close();
            return 0;
        }

        /// <summary>
        /// Presses the toolbar button that serves the agent, with the results selected, and shows
        /// its notifications until one ends the work: one with a button, or an error.
        /// </summary>
        private static void Report(PluginDefinition definition, SearchAgentPlugin agent, List<SearchResultData> results, TextWriter output)
        {
            definition.SearchToolbarPlugins.ForEach(t => t.Init());
            var toolbar = definition.SearchToolbarPlugins.FirstOrDefault(t => t.SupportedSearchAgentPluginIds?.Contains(agent.Id) == true);
            if (toolbar == null)
            {
                output.WriteLine("No toolbar button for this agent");
                return;
            }
            var instance = toolbar.GenerateSearchToolbarPluginInstance();
            instance.Init();
            bool shown = false;
            var done = new ManualResetEventSlim();
            var receiver = EnvironmentManager.Instance.RegisterReceiver((message, destination, sender) =>
            {
                var notification = (NotificationData)message.Data;
                output.WriteLine("Notification: " + notification.Text);
                shown = true;
                if (notification.ButtonText != null || notification.MessageType == SmartClientMessageDataType.ErrorAlertId)
                {
                    done.Set();
                }
                return null;
            }, new MessageIdFilter(MessageId.SmartClient.ShowNotificationCommand));
            output.WriteLine("Pressed: " + instance.Title);
            instance.Activate(results);
            var waited = Stopwatch.StartNew();
            while (shown && !done.IsSet && waited.Elapsed < TimeSpan.FromMinutes(2))
            {
                Application.DoEvents();
                done.Wait(100);
            }
            EnvironmentManager.Instance.UnRegisterReceiver(receiver);
        }

        private static DateTime ParseTime(Dictionary<string, List<string>> options, string key, DateTime fallback)
        {
            return options.TryGetValue(key, out var v)
                ? DateTime.Parse(v[0], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal)
                : fallback;
        }

        private static FilterValueBase CreateValue(SearchFilter filter, string text)
        {
            var value = filter.CreateValue();
            switch (value)
            {
                case StringFilterValue s:
                    s.Text = text;
                    break;
                case DoubleFilterValue d:
                    d.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case DoubleRangeFilterValue r:
                    var limits = text.Split('-');
                    r.Low = double.Parse(limits[0], CultureInfo.InvariantCulture);
                    r.High = double.Parse(limits[1], CultureInfo.InvariantCulture);
                    break;
                case SelectionFilterValue selection:
                    var items = (filter.GetFilterConfiguration() as ListSelectionFilterConfiguration)?.Items ?? new Dictionary<Guid, string>();
                    var names = text.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0);
                    selection.SetSelectedIds(items.Where(i => names.Contains(i.Value, StringComparer.OrdinalIgnoreCase)).Select(i => i.Key));
                    break;
            }
            return value;
        }
    }
}
