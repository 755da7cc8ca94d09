using System.Windows;

namespace DeltaViewer.View
{
	/// <summary>
	/// Shows a short message.
	/// </summary>
	public partial class HintWindow : Window
	{
		public HintWindow(string message, Window owner)
		{
			InitializeComponent();
			DataContext = message;
			Owner = owner;
		}
	}
}
