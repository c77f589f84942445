using System.Windows;

namespace Cedole;

/// <summary>
/// Logica di interazione per MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    
    public MainWindow()
    {
        InitializeComponent();
        // Each window gets its own view model, which loads the history immediately.
        DataContext = new MainViewModel(); // quello che collega tutto 
    }
}
