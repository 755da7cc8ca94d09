/*
 * Adapts a parameterless action to ICommand. The parameter is ignored, the command is always
 * executable, and CanExecuteChanged subscribers are dropped because that state never changes.
 */
using System;
using System.Windows.Input;

namespace DeltaViewer
{
	public class DelegateCommand : ICommand
	{
		readonly Action _action;

		public DelegateCommand(Action action)
		{
			_action = action;
		}
		
		public void Execute(object parameter)
		{
			_action();
		}
		
		public bool CanExecute(object parameter)
		{
			return true;
		}
		
		public event EventHandler CanExecuteChanged
		{
			add { }
			remove { }
		}
	}
}
