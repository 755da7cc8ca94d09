/*
 * Base for view models that notify bindings. When called from a setter with no argument,
 * CallerMemberName supplies that property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DeltaViewer
{
	public abstract class ObservableObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
