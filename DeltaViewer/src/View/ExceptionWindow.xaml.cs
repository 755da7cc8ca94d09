using System.Windows;

namespace DeltaViewer.View
{
	/// <summary>
	/// Shows a title, a message and, when given, a stack trace.
	/// </summary>
	public partial class ExceptionWindow : Window
	{
		public ExceptionWindow(ViewModel.ExceptionWindow viewModel, Window owner)
		{
			InitializeComponent();
			DataContext = viewModel;
			Owner = owner;
		}
	}
}
