using System.Linq;
using System.Windows;
using DeltaViewer.ViewModel;

namespace DeltaViewer.View
{
	/// <summary>
	/// Edits the image save configuration: the mode with its parameter, and the directory.
	/// </summary>
	public partial class ImageSaveConfigWindow : Window
	{
		public ImageSaveConfigWindow(ImageSaveConfigData viewModel, Window owner)
		{
			InitializeComponent();
			DataContext = viewModel;
			Owner = owner;
			// The radio buttons mark only IsSelected; the marked mode becomes SelectingMode on close.
			Closed += (sender, e) => viewModel.SelectingMode = viewModel.SaveModes.First(mode => mode.IsSelected);
		}
	}
}
