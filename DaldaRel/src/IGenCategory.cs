/*
 * A category's subcategories and its member parameters, each looked up by name.
 */
using System.Collections.Generic;

namespace DaldaRel
{
    public interface IGenCategory : IParameter
    {
        IReadOnlyDictionary<string, IGenCategory> Categories { get; }
        IReadOnlyDictionary<string, IParameter> Parameters { get; }
    }
}
