using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Elements;
using Xunit;

namespace Telvonex.Tests.Client
{
    /// <summary>
    /// Plays the user's part in a modal dialog: once a form of type T is shown, act is called
    /// on it (from the dialog's own message loop).
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Runs a test's body on one thread that runs a WinForms message loop; every test that
        /// shows a modal dialog runs there, as Mono's WinForms serves the dialogs of one thread.
        /// </summary>
        public static void OnUiThread(Action body)
        {
            Exception failure = null;
            var done = new ManualResetEventSlim();
            UiThread.Value.BeginInvoke((Action)(() =>
            {
                try { body(); } catch (Exception e) { failure = e; } finally { done.Set(); }
            }));
            Assert.True(done.Wait(TimeSpan.FromMinutes(1)), "The test's dialogs did not close.");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        private static readonly Lazy<Control> UiThread = new Lazy<Control>(() =>
        {
            var control = new Control[1];
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control[0] = new Control();
                _ = control[0].Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control[0];
        });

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
