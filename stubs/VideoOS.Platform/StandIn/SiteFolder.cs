// Stand-in for the video management host's client SDK: stand-in only, it names the site folder
// that everything the stand-in serves comes from.
using System;
using System.IO;

namespace VideoOS.Platform.StandIn
{
    /// <summary>
    /// The site folder holds site.json (see Site) and metadata/&lt;metadata device id&gt;.xml
    /// (see MetadataRecording). It is the TELVONEX_SITE folder, else the repository's stubs/site
    /// found by walking up from this assembly or from the current directory, else the current
    /// directory. The state folder holds what the plug-in stores (options configuration): the
    /// TELVONEX_STATE folder, else &lt;temp&gt;/telvonex-state/&lt;site folder name&gt;.
    /// The site is read on first use, or when Load is called.
    /// </summary>
    public static class SiteFolder
    {
        private static readonly object sync = new object();
        private static string path;
        private static string statePath;
        private static Site site;

        public static string Path
        {
            get
            {
                lock (sync)
                {
                    EnsureLoaded();
                    return path;
                }
            }
        }

        public static string StatePath
        {
            get
            {
                lock (sync)
                {
                    EnsureLoaded();
                    return statePath;
                }
            }
        }

        internal static Site Site
        {
            get
            {
                lock (sync)
                {
                    EnsureLoaded();
                    return site;
                }
            }
        }

        /// <summary>
        /// Reads the site in the folder; items and views added since the last load are dropped.
        /// </summary>
        public static void Load(string path, string statePath = null)
        {
            lock (sync)
            {
                var fullPath = System.IO.Path.GetFullPath(path);
                var newSite = new Site(fullPath);
                SiteFolder.path = fullPath;
                SiteFolder.statePath = statePath
                    ?? Environment.GetEnvironmentVariable("TELVONEX_STATE")
                    ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "telvonex-state", new DirectoryInfo(fullPath).Name);
                site = newSite;
            }
        }

        private static void EnsureLoaded()
        {
            if (site == null)
            {
                Load(FindDefaultFolder());
            }
        }

        private static string FindDefaultFolder()
        {
            var fromEnvironment = Environment.GetEnvironmentVariable("TELVONEX_SITE");
            if (!string.IsNullOrEmpty(fromEnvironment))
            {
                return fromEnvironment;
            }
            var assemblyFolder = System.IO.Path.GetDirectoryName(typeof(SiteFolder).Assembly.Location);
            return FindUpwards(assemblyFolder) ?? FindUpwards(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory();
        }

        private static string FindUpwards(string folder)
        {
            for (var dir = string.IsNullOrEmpty(folder) ? null : new DirectoryInfo(folder); dir != null; dir = dir.Parent)
            {
                var candidate = System.IO.Path.Combine(dir.FullName, "stubs", "site");
                if (File.Exists(System.IO.Path.Combine(candidate, "site.json")))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
