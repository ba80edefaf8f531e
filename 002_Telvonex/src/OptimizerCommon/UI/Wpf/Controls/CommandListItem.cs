using System.Windows.Input;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// An entry of a drop-down's command list: a text and the command it runs.
    /// </summary>
    internal class CommandListItem
    {
        public CommandListItem(string text, ICommand command)
        {
            Text = text;
            Command = command;
        }

        public string Text { get; }

        public ICommand Command { get; }
    }
}
