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
            cmdBinding.CanExecute += CanExecute1;
            cmdBinding.Executed += Executed1;
            return cmdBinding;
        }

        private void CanExecute1(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Executed1(object sender, ExecutedRoutedEventArgs e)
        {

        }
    }
}
