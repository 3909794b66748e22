/*
 * Implements ICommand by calling two settable delegates. CanExecute returns true when no predicate
 * is set, and Execute does nothing without an action.
 */
using System;
using System.Windows.Input;


namespace dorvatra.common
{
	public class SimpleCommand : ICommand
	{
		public Predicate<Object> CanExecuteDelegate { get; set; }
		public Action<Object> ExecuteDelegate { get; set; }

		public bool CanExecute(Object parameter)
		{
			if (CanExecuteDelegate != null)
				return CanExecuteDelegate(parameter);
			return true;
		}

		/// <summary>
		/// Subscribers are attached to CommandManager.RequerySuggested, so WPF decides when
		/// CanExecute is queried again.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(Object parameter)
		{
			if (ExecuteDelegate != null)
				ExecuteDelegate(parameter);
		}
	}
}
