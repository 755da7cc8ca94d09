using System;
using System.Linq;
using System.Windows;
using DaldaRel;

namespace DeltaViewer.ViewModel
{
  /// <summary>
  /// Model for a ranged floating-point visible parameter node.
  /// </summary>
  class RangedFloatNode : FloatNode
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parameter">The ranged floating-point parameter for which to create a node.</param>
    /// <param name="parent">The parent node.</param>
    public RangedFloatNode( DmvcmGenFloat parameter, Node parent )
      : base( parameter, parent )
    {
      Parameter.OnParameterUpdated += ParameterUpdated;
    }
    /// <summary>
    /// Upper range limit, possibly adjusted for small change and usability.
    /// </summary>
    /// <remarks>If the parameter defines the same minimum and maximum, which is not correct enough to invalidate the configuration file, a small value is added: a millionth of a billionth of the value, more than the gap to the next double, or double.Epsilon at 0.</remarks>
    public double Max { get { return SpecificParameter.Max <= SpecificParameter.Min ? SpecificParameter.Max + Math.Max( Math.Abs( SpecificParameter.Max ) * 1e-15, double.Epsilon ) : SpecificParameter.Max; } }
    /// <summary>
    /// Lower range limit.
    /// </summary>
    public double Min { get { return SpecificParameter.Min; } }
    /// <summary>
    /// The value for large changes.
    /// </summary>
    public double LargeChange
    {
      get
      {
        if ( SpecificParameter.IncMode == DmvcmGenIncMode.Fixed && SpecificParameter.Increment < int.MaxValue )
        {
          // With a fixed increment, a large change is three increments, but never more than the
          // full range.
          return Math.Min( SpecificParameter.Max - SpecificParameter.Min, SmallChange * 3 );
        }
        else
        {
          // Otherwise a large change is a thirtieth of the range, but at least SmallChange. For
          // example, a range of 0 to 300 gives max(10, 3.33) = 10.
          return Math.Max( ( SpecificParameter.Max - SpecificParameter.Min ) / 30, SmallChange );
        }
      }
    }
    /// <summary>
    /// The value for small changes.
    /// </summary>
    public double SmallChange
    {
      get
      {
        if ( SpecificParameter.IncMode == DmvcmGenIncMode.Fixed && SpecificParameter.Increment < double.MaxValue )
        {
          return SpecificParameter.Increment;
        }
        else
        {
          // Without a usable fixed increment, a small change is a ninetieth of the range, but at
          // least 1. For example, a range of 0 to 900 gives 10, and a range of 0 to 9 gives 1.
          return Math.Max( ( Max - Min ) / 90, 1 );
        }
      }
    }
    /// <summary>
    /// The device may change the range or increment at run time, so every derived range property is
    /// refreshed.
    /// </summary>
    private void ParameterUpdated( object sender, ParameterUpdatedEventArgs e )
    {
      RaisePropertyChangedEvent( "Max" );
      RaisePropertyChangedEvent( "Min" );
      RaisePropertyChangedEvent( "LargeChange" );
      RaisePropertyChangedEvent( "SmallChange" );
    }
  }
}
