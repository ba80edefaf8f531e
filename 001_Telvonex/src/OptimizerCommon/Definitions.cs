/*
 * Holds fixed names, identifiers and folder paths shared across the plug-in. Each static property
 * is recomputed on every read: the folder paths call Environment.GetFolderPath again, and the Guid
 * properties parse a new Guid from their literal each time. Every folder path ends in a backslash,
 * so callers can append a file or subfolder name directly.
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    internal class Definitions
    {
        [Localizable(false)]
        public const string TelvonexCompanyName = "Telvonex Communications AB";

        /// <summary>
        /// Resolves under the current user's local application data folder, so each Windows user
        /// gets a separate directory.
        /// </summary>
        [Localizable(false)]
        public static string ApplicationDataPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Telvonex Communications\\TELVONEX Optimizer for Milestone XProtect\\";

        [Localizable(false)]
        public static Guid TelvonexSharedNodeId => new Guid("AA440477-7402-480D-ABE6-F7E9F4D9A41A");

        [Localizable(false)]
        public static Guid TelvonexEventExplorerWorkSpacePluginId => new Guid("67FA9F33-C336-404D-981C-3C8C058C9DEE");

        [Localizable(false)]
        public static string CommonTelvonexNode => "TELVONEX Optimizer";

        [Localizable(false)]
        public static string TelvonexProductName => "TELVONEX Optimizer";

        [Localizable(false)]
        public static string OptimizerInstallerFile => "TelvonexOptimizer.exe";

        [Localizable(false)]
        public static string OptimizerInstallerPage => "index.htm";

        [Localizable(false)]
        public static string OptimizerProgramx86Folder => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Telvonex Communications\\TELVONEX Optimizer\\";

        /// <summary>
        /// Built from OptimizerProgramx86Folder, so changing that path moves this one too.
        /// </summary>
        [Localizable(false)]
        public static string OptimizerPublishFolder => OptimizerProgramx86Folder + "PublishWebPage\\";

        /// <summary>
        /// The UI languages the plug-in's resources are written in.
        /// </summary>
        [Localizable(false)]
        public static string[] SupportedLanguageCodes => new[] { "en" };

    }
}
