/*
 * Starts the WPF application by hand. Main loads an embedded SDK assembly and hooks assembly
 * resolution before creating App. App's constructor installs global handlers and then calls Run,
 * so it returns only when the application ends.
 */
using System.Reflection;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Markup;
using Dmvcm;
using DeltaViewer.View;
using DeltaViewer.ViewModel;
using DeltaViewer.Properties;

namespace DeltaViewer
{
	public partial class App : Application
	{
		[STAThread]
		public static void Main()
		{
			EmbeddedAssembly.Load("DeltaViewer.DmvcmSdkDotNet.dll", "DmvcmSdkDotNet.dll");
		 	// This is registered before App exists, so later requests for the SDK assembly are
		 	// answered from the embedded copy loaded above.
		 	AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			new App();
		}
		
	    public App()
	    {
	        InitializeComponent();
	        Current.DispatcherUnhandledException += DispatcherUnhandledExceptionHandler;
			EventManager.RegisterClassHandler(typeof(TextBox), UIElement.KeyUpEvent, new KeyEventHandler(TextBoxKeyUp));
			Run();
	    }
	    
	   	private void DispatcherUnhandledExceptionHandler(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
        {
            // Walks from the outer exception to its innermost cause. A "Warn" key anywhere in the
            // chain marks the whole exception handled; otherwise it stays unhandled after the
            // dialogs.
            for (var ex = args.Exception; ex != null; ex = ex.InnerException)
            {
                args.Handled |= ex.Data.Contains("Warn");

                var type = ex.GetType();
                // These wrapper types get no dialog of their own; only their inner exceptions are
                // shown.
                if (type == typeof(XamlParseException) || type == typeof(AggregateException))
                    continue;
                

                if (Current.MainWindow != null && Current.MainWindow.IsLoaded)
                {
                    var exceptionWindow = new View.ExceptionWindow(new ViewModel.ExceptionWindow(type.ToString(), ex.Message), Current.MainWindow);
                    exceptionWindow.ShowDialog();
                }
                else
                {
                    MessageBox.Show(ex.Message, type.ToString());
                }
            }
        }
	    
	    private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
	    {
	    	return EmbeddedAssembly.Get(args.Name);
		}
		
		
		private static void TextBoxKeyUp(object sender, KeyEventArgs e)
		{
			// This class handler covers every TextBox: Enter pushes the text to its source without
			// waiting for focus loss.
			if (e.Key != Key.Return)
				return;
			(sender as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
		}
	}
}
