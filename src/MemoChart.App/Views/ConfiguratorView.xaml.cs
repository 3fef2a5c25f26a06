/*
 * Code-behind for the configurator view; it only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace MemoChart.App.Views;

public partial class ConfiguratorView : UserControl
{
    public ConfiguratorView()
    {
        InitializeComponent();
    }
}
