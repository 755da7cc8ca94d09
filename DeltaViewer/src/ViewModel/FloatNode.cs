using System;
using System.Windows;
using DaldaRel;

namespace DeltaViewer.ViewModel
{
  /// <summary>
  /// Model for a floating-point visible parameter node.
  /// </summary>
  class FloatNode : ParameterNode
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parameter">The floating-point parameter for which to create a node.</param>
    /// <param name="parent">The parent node.</param>
    public FloatNode( DmvcmGenFloat parameter, Node parent )
      : base( parameter, parent )
    {
      SpecificParameter = parameter;
    }
    /// <summary>
    /// The (double precision) value of the parameter.
    /// </summary>
    public string Value
    {
      set
      {
        try
        {
          // FromString does the parsing, so the text a user types is handed to the parameter as
          // entered. If it throws, the change notification is never raised.
          SpecificParameter.FromString( value );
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
          // Null shows an empty field for a write-only parameter instead of letting a read fail.
          return null;
        }
        else
        {
          return SpecificParameter.ValueDouble.ToString();
        }
      }
    }
    /// <summary>
    /// The unit of the parameter value.
    /// </summary>
    public string Unit
    {
      get
      {
        switch ( SpecificParameter.Unit )
        {
          // Only these two unit codes are turned into their display symbols. Any other unit is
          // shown as the parameter gives it.
          case "us":
            return "μs";
          case "C":
            return "°C";
          default:
            return SpecificParameter.Unit;
        }
      }
    }
    /// <summary>
    /// Parameter for which this node was made.
    /// </summary>
    public DmvcmGenFloat SpecificParameter { get; }
  }
}
