// Stand-in for the video management client: its main window. One tab per registered workspace,
// the workspace toolbar buttons, the options dialog pages, and a strip for the plug-in's
// notifications.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.StandIn;

namespace ClientHost
{
    internal class HostWindow : Form
    {
        private readonly PluginDefinition definition;
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Panel notificationStrip = new Panel { Dock = DockStyle.Bottom, Height = 32, Visible = false };
        private readonly Label notificationText = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ProgressBar notificationProgress = new ProgressBar { Dock = DockStyle.Right, Width = 200 };
        private readonly Button notificationButton = new Button { Dock = DockStyle.Right, AutoSize = true };
        private NotificationData notification;

        public HostWindow(PluginDefinition definition)
        {
            this.definition = definition;
            Text = "ClientHost - " + definition.Name;
            Size = new Size(1280, 800);

            var toolbar = new ToolStrip { Dock = DockStyle.Top };
            var optionsButton = new ToolStripButton("Options");
            optionsButton.Click += (s, e) => ShowOptions();
            toolbar.Items.Add(optionsButton);
            var window = Configuration.Instance.GetItemsByKind(Kind.Window).FirstOrDefault();
            foreach (var toolbarPlugin in definition.WorkSpaceToolbarPlugins)
            {
                toolbarPlugin.Init();
                var instance = toolbarPlugin.GenerateWorkSpaceToolbarPluginInstance();
                instance.Init(window);
                var button = new ToolStripButton(instance.Title ?? toolbarPlugin.Name) { Visible = instance.Visible };
                button.Click += (s, e) => instance.Activate();
                toolbar.Items.Add(button);
                // The button follows the instance's Visible and Title as they change.
                var follow = new Timer { Interval = 1000, Enabled = true };
                follow.Tick += (s, e) => { button.Visible = instance.Visible; button.Text = instance.Title ?? toolbarPlugin.Name; };
            }

            foreach (var workSpace in definition.WorkSpacePlugins)
            {
                workSpace.Init();
                var page = new TabPage(workSpace.Name);
                tabs.TabPages.Add(page);
                ShowViewItems(page, workSpace.ViewAndLayoutItem);
            }

            notificationButton.Click += (s, e) => notification?.ButtonClicked?.Invoke();
            notificationStrip.Controls.Add(notificationText);
            notificationStrip.Controls.Add(notificationProgress);
            notificationStrip.Controls.Add(notificationButton);
            EnvironmentManager.Instance.RegisterReceiver((message, destination, sender) => BeginInvoke((Action<NotificationData>)ShowNotification, message.Data),
                new MessageIdFilter(MessageId.SmartClient.ShowNotificationCommand));
            EnvironmentManager.Instance.RegisterReceiver((message, destination, sender) => BeginInvoke((Action<Guid>)HideNotification, message.Data),
                new MessageIdFilter(MessageId.SmartClient.HideNotificationCommand));

            Controls.Add(tabs);
            Controls.Add(notificationStrip);
            Controls.Add(toolbar);
            FormClosed += (s, e) => definition.WorkSpacePlugins.ForEach(w => w.Close());
        }

        /// <summary>
        /// Each view item of the workspace's view at its layout rectangle (in 1000 x 1000 units):
        /// the manager gets the view item's properties, then its WinForms user control is shown.
        /// A WPF view item shows only its name, since WPF does not run here.
        /// </summary>
        private static void ShowViewItems(TabPage page, ViewAndLayoutItem view)
        {
            var viewItems = view.GetChildren();
            var layout = view.Layout ?? new Rectangle[0];
            var placed = new List<(Control control, Rectangle rectangle)>();
            for (int i = 0; i < viewItems.Count; i++)
            {
                var viewItemPlugin = HostSide.GetViewItemPlugin(viewItems[i]);
                if (viewItemPlugin == null)
                {
                    continue;
                }
                var manager = viewItemPlugin.GenerateViewItemManager();
                HostSide.LoadProperties(manager, viewItems[i]);
                Control control = manager.GenerateViewItemUserControl();
                if (control == null)
                {
                    control = new Label { Text = viewItemPlugin.Name + " (WPF view item)", TextAlign = ContentAlignment.MiddleCenter };
                }
                page.Controls.Add(control);
                (control as ViewItemUserControl)?.Init();
                placed.Add((control, i < layout.Length ? layout[i] : new Rectangle(0, 0, 1000, 1000)));
            }
            EventHandler resize = (s, e) =>
            {
                foreach (var (control, r) in placed)
                {
                    control.Bounds = new Rectangle(r.X * page.Width / 1000, r.Y * page.Height / 1000, r.Width * page.Width / 1000, r.Height * page.Height / 1000);
                }
            };
            page.Resize += resize;
            resize(page, EventArgs.Empty);
        }

        /// <summary>
        /// The strip shows the latest notification: its text, its progress once reported, and its
        /// button.
        /// </summary>
        private void ShowNotification(NotificationData shown)
        {
            notification = shown;
            notificationText.Text = shown.Text;
            notificationProgress.Value = (int)shown.Progress;
            notificationProgress.Visible = shown.Progress > 0;
            notificationButton.Text = shown.ButtonText;
            notificationButton.Visible = shown.ButtonText != null;
            notificationStrip.Visible = true;
        }

        private void HideNotification(Guid id)
        {
            if (notification?.Id == id)
            {
                notification = null;
                notificationStrip.Visible = false;
            }
        }

        private void ShowOptions()
        {
            using (var dialog = new Form { Text = "Options", Size = new Size(700, 500) })
            {
                var pages = new TabControl { Dock = DockStyle.Fill };
                foreach (var plugin in definition.OptionsDialogPlugins)
                {
                    plugin.Init();
                    var control = plugin.GenerateUserControl();
                    control.Dock = DockStyle.Fill;
                    var page = new TabPage(plugin.Name);
                    page.Controls.Add(control);
                    pages.TabPages.Add(page);
                    control.Init();
                }
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dialog.Controls.Add(pages);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (var plugin in definition.OptionsDialogPlugins.Where(p => !p.SaveChanges()))
                    {
                        MessageBox.Show(this, plugin.GetLastSaveError(), plugin.Name);
                    }
                }
            }
        }
    }
}
