/*
 * Event data that carries one updated parameter, set by the constructor and read-only to handlers.
 */
namespace DaldaRel
{
	public class ParameterUpdatedEventArgs : System.EventArgs
	{
		private IParameter parameter;

		public IParameter Parameter
		{
			get
			{
				return parameter;
			}
			private set
			{
				parameter = value;
			}
		}

		public ParameterUpdatedEventArgs(IParameter p)
		{
			// A null p is stored unchanged.
			Parameter = p;
		}
	}
}
