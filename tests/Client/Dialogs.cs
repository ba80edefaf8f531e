using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Telvonex.EventExplorer;
using Telvonex.EventExplorer.Client;
using Telvonex.EventExplorer.Client.Filters;
using Telvonex.OptimizerCommon.UI.Elements;
using VideoOS.Platform;
using VideoOS.Platform.StandIn;
using VideoOS.Platform.UI;
using Xunit;

namespace Telvonex.Tests.Client
{
    /// <summary>
    /// Plays the user's part in a modal dialog: once a form of type T is shown, act is called
    /// on it (from the dialog's own message loop).
    /// </summary>
    internal static class Dialogs
    {
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }

        public static IEnumerable<T> Find<T>(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(Find<T>(c)));

        public static string Text(InfoDisplay info) => info.Controls.OfType<Label>().Single().Text;

        public static void Invoke(object target, string handler) =>
            target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { null, EventArgs.Empty });

        public static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
