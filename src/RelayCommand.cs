/*
 * Wraps a parameterless action as an ICommand, so view-model methods can be bound to buttons; the
 * command parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace Cedole;

public class RelayCommand : ICommand
{
    private readonly Action _execute;
    private readonly Func<bool>? _canExecute;

    public RelayCommand(Action execute, Func<bool>? canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    /// <summary>
    /// Without a predicate the command is always executable.
    /// </summary>
    public bool CanExecute(object? parameter) => _canExecute?.Invoke() ?? true;

    public void Execute(object? parameter) => _execute();
#pragma warning disable CS0067 // L'evento CanExecuteChanged non viene mai utilizzato
    /// <summary>
    /// This class never raises the event, so bindings do not re-check CanExecute after the first
    /// query.
    /// </summary>
    public event EventHandler? CanExecuteChanged;
#pragma warning restore CS0067 // L'evento CanExecuteChanged non viene mai utilizzato
}
