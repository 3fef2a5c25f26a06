using System;
using Velopack;

namespace MemoChart.App;

public static class Program
{
    // Entry point: VelopackApp.Build().Run() has to run before any WPF or UI code, then the generated
    // App is started as usual.

    [STAThread]
    public static void Main(string[] args)
    {
        VelopackApp.Build().Run();

        // InitializeComponent loads the App.xaml resources before Run starts the message loop.
        var app = new App();
        app.InitializeComponent();
        app.Run();
    }
}
