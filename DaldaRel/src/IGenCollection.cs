/*
 * The parameters of a node map by name: the indexer reaches all of them, and each read-only
 * dictionary holds the parameters of one kind.
 */
using System.Collections.Generic;

namespace DaldaRel
{
    public interface IGenCollection
    {
        IParameter this[string _Name] { get; }
        IReadOnlyDictionary<string, IGenCategory> Categories { get; }
        IReadOnlyDictionary<string, JalmebexGenBoolean> Booleans { get; }
        IReadOnlyDictionary<string, JalmebexGenCommand> Commands { get; }
        IReadOnlyDictionary<string, JalmebexGenEnum> Enums { get; }
        IReadOnlyDictionary<string, JalmebexGenFloat> Floats { get; }
        IReadOnlyDictionary<string, JalmebexGenInteger> Integers { get; }
        IReadOnlyDictionary<string, JalmebexGenString> Strings { get; }
    }
}
