// Stand-in for the video management client, the program that loads this plug-in: it plays the
// host's part and no more. It creates the plug-in definition and calls Init, shows the registered
// workspaces in a window, and runs the search agents from the command line.
using System;
using System.Linq;
using System.Windows.Forms;
using Telvonex.EventExplorer;
using VideoOS.Platform;

namespace ClientHost
{
    internal static class Program
    {
        /// <summary>
        /// ClientHost                  opens the client window with the registered workspaces.
        /// ClientHost search ...       runs a search agent (see SearchCommand).
        /// The site comes from stubs/site, or the folder TELVONEX_SITE names.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            var definition = new TelvonexEventExplorerDefinition();
            EnvironmentManager.Instance.AllPluginDefinitions.Add(definition);
            definition.Init();

            if (args.FirstOrDefault() == "search")
            {
                return SearchCommand.Run(definition, args.Skip(1).ToArray(), Console.Out);
            }

            Application.EnableVisualStyles();
            Application.Run(new HostWindow(definition));
            definition.Close();
            return 0;
        }
    }
}
