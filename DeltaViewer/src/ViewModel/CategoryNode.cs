using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DaldaRel;

namespace DeltaViewer.ViewModel
{
  /// <summary>
  /// Model for a category node.
  /// </summary>
  class CategoryNode : Node
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parameter">The category for which to create a node.</param>
    public CategoryNode( IGenCategory parameter ) : this( parameter, null ) { }
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parameter">The category for which to create a node.</param>
    /// <param name="parent">The parent node.</param>
    public CategoryNode( IGenCategory parameter, Node parent ) : this( parameter, parent, DmvcmGenVisibility.Guru ) { }
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parameter">The category for which to create a node.</param>
    /// <param name="visibility">The visibility of the category parameter to display.</param>
    /// <param name="parent">The parent node.</param>
    public CategoryNode( IGenCategory parameter, Node parent, DmvcmGenVisibility visibility )
      : base( parameter, parent )
    {
      Category = parameter;
      // The capacity covers only the parameters. Subcategories added beyond that make the list
      // grow.
      Nodes = new List<Node>( Category.Parameters.Values.Count() ); // https://www.dotnetperls.com/collection-performance
      foreach ( var cat in Category.Categories.Values )
      {
        // A higher visibility level shows more items. A category is shown only if its visibility
        // does not exceed the requested level.
        if ( visibility >= cat.Visibility )
        {
          var expectedNode = new CategoryNode( cat, this, visibility );
          // A subcategory is dropped when nothing under it survives the visibility filter, so the
          // tree has no empty branches.
          if ( expectedNode.Nodes.Count > 0 )
          {
            Nodes.Add( expectedNode );
          }
        }
      }
      foreach ( var param in Category.Parameters.Values )
      {
        if ( param.Visibility <= visibility )
        {
          // Each parameter is cast to every supported type. The first match in the order below
          // picks the node kind, and a parameter of any other type gets no node.
          var boolParam = param as DmvcmGenBoolean;
          var commandParam = param as DmvcmGenCommand;
          var enumParam = param as DmvcmGenEnum;
          var floatParam = param as DmvcmGenFloat;
          var intParam = param as DmvcmGenInteger;
          var stringParam = param as DmvcmGenString;
          if ( intParam != null )
          {
            // Integers fall back to the plain node when they are unavailable or their limits reach
            // the type's extremes, because a slider cannot span that range.
            if ( !intParam.IsAvailable || intParam.Max >= int.MaxValue || intParam.Min <= int.MinValue )
            {
              Nodes.Add( new IntegerNode( intParam, this ) );
            }
            else
            {
              Nodes.Add( new RangedIntegerNode( intParam, this ) );
            }
          }
          else if ( boolParam != null )
          {
            Nodes.Add( new BooleanNode( boolParam, this ) );
          }
          else if ( enumParam != null )
          {
            Nodes.Add( new EnumNode( enumParam, this ) );
          }
          else if ( floatParam != null )
          {
            // Floats follow the same rule as integers: an unavailable parameter, or limits at
            // double.MaxValue or double.MinValue, gets the unranged node.
            if ( !floatParam.IsAvailable || floatParam.Max >= double.MaxValue || floatParam.Min <= double.MinValue )
            {
              Nodes.Add( new FloatNode( floatParam, this ) );
            }
            else
            {
              Nodes.Add( new RangedFloatNode( floatParam, this ) );
            }
          }
          else if ( stringParam != null )
          {
            Nodes.Add( new StringNode( stringParam, this ) );
          }
          else if ( commandParam != null )
          {
            Nodes.Add( new CommandNode( commandParam, this ) );
          }
        }
      }
    }
    /// <summary>
    /// Retrieves all category nodes pertinent to a category parameter.
    /// </summary>
    /// <param name="category">The category of which to process its parameters.</param>
    /// <param name="visibility">The visibility to display parameters for.</param>
    /// <returns>List of nodes based of the specified category.</returns>
    /// <remarks>https://stackoverflow.com/a/439962</remarks>
    public static List<Node> EnumerateNodes( IGenCategory category, DmvcmGenVisibility visibility )
    {
      List<Node> nodes = new List<Node>();
      foreach ( var cat in category.Categories.Values )
      {
        // Top-level categories get no parent node. The root category itself is never returned,
        // only its children, and empty ones are omitted.
        var expectedNode = new CategoryNode( cat, null, visibility );
        if ( expectedNode.Nodes.Count > 0 )
        {
          nodes.Add( expectedNode );
        }
      }
      return nodes;
    }
    /// <summary>
    /// The category for which this node was first made.
    /// </summary>
    public IGenCategory Category { get; }
    /// <summary>
    /// The parameter nodes of this category node.
    /// </summary>
    /// <remarks>Includes category nodes.</remarks>
    public List<Node> Nodes { get; }
  }
}
