// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// A page of the client's options dialog. The host shows GenerateUserControl's control and,
    /// on OK, calls SaveChanges; when that returns false it shows GetLastSaveError.
    /// </summary>
    public abstract class OptionsDialogPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public abstract OptionsDialogUserControl GenerateUserControl();

        public virtual bool SaveChanges()
        {
            return true;
        }

        public virtual string GetLastSaveError()
        {
            return string.Empty;
        }
    }

    public class OptionsDialogUserControl : UserControl
    {
        public virtual void Init()
        {
        }
    }
}
