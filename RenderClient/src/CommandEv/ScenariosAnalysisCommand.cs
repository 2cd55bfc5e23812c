/*
 * Builds a WPF CommandBinding for a given routed command; CanExecute always reports true, and the
 * Executed handler does nothing.
 */
using System.Windows.Input;

namespace RenderClient.CommandEv
{
    public class ScenariosAnalysisCommand
    {
        public CommandBinding InitCmd(RoutedCommand newCmd)
        {
            CommandBinding cmdBinding = new CommandBinding
            {
                Command = newCmd
            };
            cmdBinding.CanExecute += OnCanExecute;
            cmdBinding.Executed += OnExecuted;
            return cmdBinding;
        }

        private void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }
    }
}
