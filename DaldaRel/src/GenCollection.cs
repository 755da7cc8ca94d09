using System;
using System.Collections.Generic;

namespace DaldaRel
{
    public partial class JalmebexGenBoolean : ParameterBase, IParameter
    {
        unsafe private Jalmebex.GenICam.JalmebexGenBoolean* ptr;

        /// <summary>
        /// Returns the current node value (True or False)
        /// </summary>
        /// <returns>The current node value</returns>
        public unsafe bool Value
        {
            // Each read goes to the native node, so the value is never cached and can change
            // between reads.
            get { return GenCollection.JalmebexGenBoolean_ValueGet(ptr); }
            set { GenCollection.JalmebexGenBoolean_ValueSet(ptr, value); }
        }
    }

    public partial class JalmebexGenCommand : ParameterBase, IParameter
    {
        unsafe private Jalmebex.GenICam.JalmebexGenCommand* ptr;

        /// <summary>
        /// Executes the command.
        /// </summary>
        public unsafe void Execute()
        {
            // Execution is only started here; IsDone reports when it has finished.
            GenCollection.JalmebexGenCommand_Execute(ptr);
        }

        /// <summary>
        /// Returns whether the command is done or not
        /// </summary>
        /// <returns>True if the command is done, false if not</returns>
        public unsafe bool IsDone
        {
            get { return GenCollection.JalmebexGenCommand_IsDoneGet(ptr); }
        }
    }

    public partial class JalmebexGenEnumEntry : ParameterBase, IParameter
    {
        unsafe private Jalmebex.GenICam.JalmebexGenEnumEntry* ptr;

        /// <summary>
        /// Reads the enum entry value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe long ValueInt64
        {
            get { return GenCollection.JalmebexGenEnumEntry_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the enum entry value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int32 ValueInt32
        {
            // A 64-bit value outside the Int32 range wraps here rather than throwing, because the
            // cast runs in an unchecked context by default.
            get { return (Int32)GenCollection.JalmebexGenEnumEntry_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the enum entry value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int16 ValueInt16
        {
            // The node value is cut to 16 bits, so only the low 16 bits survive; for example 70000
            // reads back as 4464.
            get { return (Int16)GenCollection.JalmebexGenEnumEntry_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the enum entry value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe byte ValueByte
        {
            // Only the low 8 bits of the value survive, so 300 reads as 44 and -1 reads as 255.
            get { return (byte)GenCollection.JalmebexGenEnumEntry_ValueInt64Get(ptr); }
        }
    }

    public partial class JalmebexGenEnum : ParameterBase, IParameter
    {
        private List<JalmebexGenEnumEntry> entries;

        unsafe private Jalmebex.GenICam.JalmebexGenEnum* ptr;

        /// <summary>
        /// Returns the enum entries list count
        /// </summary>
        /// <returns>The enum entries list count</returns>
        public unsafe int EntriesCount
        {
            // The native count is narrowed to int here, and it can differ from Entry.Count because
            // it is read from the node each time, while the list is not.
            get { return (int)GenCollection.JalmebexGenEnum_EntriesCountGet(ptr); }
        }

        /// <summary>
        /// Reads the enum value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int64 ValueInt64
        {
            get { return GenCollection.JalmebexGenEnum_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the enum value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int32 ValueInt32
        {
            // A current value outside the Int32 range wraps rather than raising an error.
            get { return (Int32)GenCollection.JalmebexGenEnum_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the enum value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int16 ValueInt16
        {
            // This applies the same truncation as the entry accessor, so comparing this
            // value with entry values works only when both sides use the same width.
            get { return (Int16)GenCollection.JalmebexGenEnum_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the enum value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe byte ValueByte
        {
            // A value above 255 wraps, so the result can match an entry other than the one
            // actually selected.
            get { return (byte)GenCollection.JalmebexGenEnum_ValueInt64Get(ptr); }
        }

        public List<JalmebexGenEnumEntry> Entry
        {
            // The mutable list itself is returned rather than a copy, so changes a caller makes
            // are seen by the lookup methods.
            get { return entries; }
        }

        /// <summary>
        /// The overload is chosen by the static type of the argument, so an int literal binds to
        /// the Int32 version rather than the byte one.
        /// </summary>
        public JalmebexGenEnumEntry GetEntryByValue(byte _Value)
        {
            // An empty list and a value with no matching entry both end in the same exception, so
            // callers cannot tell the two cases apart.
            if (entries.Count != 0) {
                for(int i = 0; i < entries.Count; i++) {
                    // The match uses the truncated byte view of each entry, so entries whose low 8
                    // bits agree (such as 1 and 257) all match the same argument, and the first
                    // one in list order is returned.
                    if (entries[i].ValueByte == _Value) {
                        return entries[i];
                    }
                }
            }
            // A general Exception is thrown instead of returning null, so callers that probe for
            // optional values must catch it.
            throw new Exception("Entry not found");
        }

        public JalmebexGenEnumEntry GetEntryByValue(Int16 _Value)
        {
            if (entries.Count != 0) {
                for(int i = 0; i < entries.Count; i++) {
                    // The comparison uses the 16-bit truncation of each entry, so distinct 64-bit
                    // entry values can collide and the earliest entry in the list is the one
                    // returned.
                    if (entries[i].ValueInt16 == _Value) {
                        return entries[i];
                    }
                }
            }
            throw new Exception("Entry not found");
        }

        public JalmebexGenEnumEntry GetEntryByValue(Int32 _Value)
        {
            if (entries.Count != 0) {
                for(int i = 0; i < entries.Count; i++) {
                    // Entries are compared through their 32-bit truncation, so a lookup by Int32
                    // can return an entry whose full 64-bit value differs from the argument.
                    if (entries[i].ValueInt32 == _Value) {
                        return entries[i];
                    }
                }
            }
            throw new Exception("Entry not found");
        }

        public JalmebexGenEnumEntry GetEntryByValue(Int64 _Value)
        {
            if (entries.Count != 0) {
                for(int i = 0; i < entries.Count; i++) {
                    // This is the only overload that compares full 64-bit values, so it cannot
                    // confuse entries whose low bits match.
                    if (entries[i].ValueInt64 == _Value) {
                        return entries[i];
                    }
                }
            }
            throw new Exception("Entry not found");
        }
    }

    public partial class JalmebexGenFloat : ParameterBase, IParameter
    {
        unsafe private Jalmebex.GenICam.JalmebexGenFloat* ptr;

        /// <summary>
        /// Returns the increment value
        /// </summary>
        /// <returns>The increment value</returns>
        public unsafe double Increment
        {
            get { return GenCollection.JalmebexGenFloat_IncGet(ptr); }
        }

        /// <summary>
        /// Returns the max value
        /// </summary>
        /// <returns>The max value</returns>
        public unsafe double Max
        {
            get { return GenCollection.JalmebexGenFloat_MaxGet(ptr); }
        }

        /// <summary>
        /// Returns the min value
        /// </summary>
        /// <returns>The min value</returns>
        public unsafe double Min
        {
            get { return GenCollection.JalmebexGenFloat_MinGet(ptr); }
        }

        /// <summary>
        /// Returns the representation type
        /// </summary>
        /// <returns>The representation type</returns>
        public unsafe JalmebexGenRepresentation Representation
        {
            // The native code is cast straight to the enum with no range check, so a value with no
            // named member passes through unchanged.
            get { return (JalmebexGenRepresentation)GenCollection.JalmebexGenFloat_RepresentationGet(ptr); }
        }

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe double ValueDouble
        {
            get { return GenCollection.JalmebexGenFloat_ValueDoubleGet(ptr); }
        }

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Single ValueSingle
        {
            // Narrowing to single precision loses digits beyond about seven significant figures,
            // so this value may not equal ValueDouble.
            get { return (Single)GenCollection.JalmebexGenFloat_ValueDoubleGet(ptr); }
        }
        
        /// <summary>
        /// Returns if the node has a fixed inc value
        /// </summary>
        /// <returns>If the node has a fixed inc value</returns>
        public unsafe bool HasInc
        {
            get { return GenCollection.JalmebexGenFloat_HasIncGet(ptr); }
        }

        /// <summary>
        /// Returns the inc mode
        /// </summary>
        /// <returns>The inc mode</returns>
        public unsafe JalmebexGenIncMode IncMode
        {
            // An unknown mode code from native code becomes an unnamed enum value rather than an
            // error.
            get { return (JalmebexGenIncMode)GenCollection.JalmebexGenFloat_IncModeGet(ptr); }
        }
    }

    public partial class JalmebexGenInteger : ParameterBase, IParameter
    {
        unsafe private Jalmebex.GenICam.JalmebexGenInteger* ptr;

        /// <summary>
        /// Returns the increment value
        /// </summary>
        /// <returns>The increment value</returns>
        public unsafe Int64 Increment
        {
            get { return GenCollection.JalmebexGenInteger_IncGet(ptr); }
        }

        /// <summary>
        /// Returns the max value
        /// </summary>
        /// <returns>The max value</returns>
        public unsafe Int64 Max
        {
            get { return GenCollection.JalmebexGenInteger_MaxGet(ptr); }
        }

        /// <summary>
        /// Returns the min value
        /// </summary>
        /// <returns>The min value</returns>
        public unsafe Int64 Min
        {
            get { return GenCollection.JalmebexGenInteger_MinGet(ptr); }
        }

        /// <summary>
        /// Returns the representation type
        /// </summary>
        /// <returns>The representation type</returns>
        public unsafe JalmebexGenRepresentation Representation
        {
            get { return (JalmebexGenRepresentation)GenCollection.JalmebexGenInteger_RepresentationGet(ptr); }
        }

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int64 ValueInt64
        {
            get { return GenCollection.JalmebexGenInteger_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int32 ValueInt32
        {
            get { return (Int32)GenCollection.JalmebexGenInteger_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe Int16 ValueInt16
        {
            // The cast keeps only the low 16 bits, so 65536 reads back as 0.
            get { return (Int16)GenCollection.JalmebexGenInteger_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Reads the value.
        /// </summary>
        /// <returns>The value.</returns>
        public unsafe byte ValueByte
        {
            // Only the low 8 bits are kept, so a value such as 256 reads back as 0.
            get { return (byte)GenCollection.JalmebexGenInteger_ValueInt64Get(ptr); }
        }

        /// <summary>
        /// Returns the inc mode
        /// </summary>
        /// <returns>The inc mode</returns>
        public unsafe JalmebexGenIncMode IncMode
        {
            get { return (JalmebexGenIncMode)GenCollection.JalmebexGenInteger_IncModeGet(ptr); }
        }
    }

    public partial class JalmebexGenString : ParameterBase, IParameter
    {
        unsafe private Jalmebex.GenICam.JalmebexGenString* ptr;

        /// <summary>
        /// Returns the max length of the value
        /// </summary>
        /// <returns>The max length of the value</returns>
        public unsafe Int64 MaxLength
        {
            get { return GenCollection.JalmebexGenString_MaxLengthGet(ptr); }
        }
    }

    public sealed partial class JalmebexGenCollection : IGenCollection
    {
        private Dictionary<string, IParameter> parameters;
        private Dictionary<string, IGenCategory> categories;
        private Dictionary<string, JalmebexGenBoolean> booleans;
        private Dictionary<string, JalmebexGenCommand> commands;
        private Dictionary<string, JalmebexGenEnum> enums;
        private Dictionary<string, JalmebexGenFloat> floats;
        private Dictionary<string, JalmebexGenInteger> integers;
        private Dictionary<string, JalmebexGenString> strings;

        unsafe private Jalmebex.GenICam.IGenCollection* ptr;

        /// <summary>
        /// Returns a parameter by its name
        /// </summary>
        /// <returns>The parameter</returns>
        /// <param name="_Name">The selected parameter name</param>
        public IParameter this[string _Name]
        {
            // A name with no matching parameter makes the dictionary throw KeyNotFoundException,
            // and a null name makes it throw ArgumentNullException.
            get { return parameters[_Name]; }
        }

        /// <summary>
        /// Returns the list of categories
        /// </summary>
        /// <returns>The categories list</returns>
        public IReadOnlyDictionary<string, IGenCategory> Categories
        {
            // The internal dictionaries are handed out behind a read-only interface, so a caller
            // that casts back can still modify them.
            get { return categories; }
        }

        /// <summary>
        /// Returns the list of booleans
        /// </summary>
        /// <returns>The booleans list</returns>
        public IReadOnlyDictionary<string, JalmebexGenBoolean> Booleans
        {
            get { return booleans; }
        }

        /// <summary>
        /// Returns the list of commands
        /// </summary>
        /// <returns>The commands list</returns>
        public IReadOnlyDictionary<string, JalmebexGenCommand> Commands
        {
            get { return commands; }
        }

        /// <summary>
        /// Returns the list of enums
        /// </summary>
        /// <returns>The enums list</returns>
        public IReadOnlyDictionary<string, JalmebexGenEnum> Enums
        {
            get { return enums; }
        }

        /// <summary>
        /// Returns the list of floats
        /// </summary>
        /// <returns>The floats list</returns>
        public IReadOnlyDictionary<string, JalmebexGenFloat> Floats
        {
            get { return floats; }
        }

        /// <summary>
        /// Returns the list of integers
        /// </summary>
        /// <returns>The integers list</returns>
        public IReadOnlyDictionary<string, JalmebexGenInteger> Integers
        {
            get { return integers; }
        }

        /// <summary>
        /// Returns the list of strings
        /// </summary>
        /// <returns>The strings list</returns>
        public IReadOnlyDictionary<string, JalmebexGenString> Strings
        {
            get { return strings; }
        }
    }
}
