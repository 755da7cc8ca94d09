/*
 * Creates the main view model with two callbacks: one opens the image save settings as a modal
 * dialog owned by this window, and one shows an "image saved" hint.
 */
using System.ComponentModel;
using System.Windows.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using DeltaViewer.ViewModel;

namespace DeltaViewer.View
{
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			DataContext = new ViewModel.MainWindow(OpenImageSaveConfigWindow, ImageSaved);
			// The title bar's "Save to..." button opens the image save configuration.
			btnSaveTo.SetBinding(Button.CommandProperty, "ImageSaveConfig");
		}

		private void OpenImageSaveConfigWindow(ImageSaveConfigData windowViewModel)
		{
			var imageSaveConfigW = new ImageSaveConfigWindow(windowViewModel, this);
			imageSaveConfigW.ShowDialog();
		}

		private void ImageSaved(object sender, EventArgs e)
		{
			var hintWindow = new HintWindow("image saved", this);
			hintWindow.ShowDialog();
		}

		private void OnChildGotFocus(object sender, RoutedEventArgs e)
		{
			var child = sender as Grid;
			// Focus inside a device row selects the list item bound to that row's grid.
			deviceListBox.SelectedItem = child.DataContext;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing the window runs every device's Close command with a null parameter.
			foreach (var device in (DataContext as ViewModel.MainWindow).Devices)
				device.Close.Execute(null);
		}
	}
}
