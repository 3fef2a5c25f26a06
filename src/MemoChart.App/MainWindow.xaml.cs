/*
 * The main window takes the shell view model from the container and makes it the data context for
 * its bindings.
 */
using System.Windows;
using MemoChart.App.ViewModels;

namespace MemoChart.App
{
    public partial class MainWindow : Window
    {
        public MainWindow(ShellViewModel shellViewModel)
        {
            InitializeComponent();
            DataContext = shellViewModel;
        }
    }
}
