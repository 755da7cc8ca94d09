using System;
using System.Windows;
using DaldaRel;

namespace DeltaViewer.ViewModel
{
  /// <summary>
  /// Model for a string visible parameter node.
  /// </summary>
  class StringNode : ParameterNode
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parameter">The string parameter for which to create a node.</param>
    /// <param name="parent">The parent node.</param>
    public StringNode( DmvcmGenString parameter, Node parent )
      : base( parameter, parent )
    {
      SpecificParameter = parameter;
    }
    /// <summary>
    /// The value of the parameter.
    /// </summary>
    public string Value
    {
      set
      {
        try
        {
          // If the parameter rejects the value, the change notification is not raised.
          SpecificParameter.Value = value;
          RaisePropertyChangedEvent( "Value" );
        }
        catch ( Exception )
        {
          // http://stackoverflow.com/a/1113652
          Application.Current.Dispatcher.BeginInvoke( new Action( () =>
          {
            var ex = new InvalidOperationException( string.Format( "cannot set {0} as {1}", displayName, value ) );
            ex.Data.Add( "Warn", null );
            throw ex;
          } ) );
        }
      }

      get
      {
        if ( !SpecificParameter.IsReadable )
        {
          // Null shows an empty field when the parameter cannot be read.
          return null;
        }
        else
        {
          return SpecificParameter.Value;
        }
      }
    }
    /// <summary>
    /// Parameter for which this node was made.
    /// </summary>
    public DmvcmGenString SpecificParameter { get; }
  }
}
