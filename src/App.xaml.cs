using System.Windows;

namespace Cedole;

/// <summary>
/// Logica di interazione per App.xaml
/// </summary>
public partial class App : Application
{
}
