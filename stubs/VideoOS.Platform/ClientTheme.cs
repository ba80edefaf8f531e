// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Drawing;

namespace VideoOS.Platform
{
    /// <summary>
    /// The client's colours: a dark theme.
    /// </summary>
    public class ClientTheme
    {
        internal ClientTheme()
        {
        }

        public ThemeType ThemeType => ThemeType.Dark;

        public Color BackgroundColor => Color.FromArgb(38, 38, 38);

        public Color TextColor => Color.FromArgb(230, 230, 230);

        public Color BorderColor => Color.FromArgb(80, 80, 80);
    }
}
