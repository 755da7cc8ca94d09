/*
 * Builds managed wrappers over a native GenICam node map. The collection's constructor walks every
 * native node once, reads its type and wraps it in the matching class. Each wrapper is filed both
 * in the dictionary of its kind and in one dictionary of all parameters keyed by name. Each
 * wrapper keeps its native pointer and the collection that made it, and string properties read and
 * write through GenCollection's native accessors. Disposing the collection disposes every wrapped
 * parameter, and an enum disposes its entries as well.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DaldaRel
{
    public partial class JalmebexGenBoolean
    {
        public unsafe JalmebexGenBoolean(Jalmebex.GenICam.JalmebexGenBoolean* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            // The base is given the same node cast to IGenParameter; ptr keeps it as its own kind
            // for the typed accessors below.
            ptr = p;
        }
    }

    public partial class JalmebexGenCommand
    {
        public unsafe JalmebexGenCommand(Jalmebex.GenICam.JalmebexGenCommand* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            ptr = p;
        }
    }

    public partial class JalmebexGenEnumEntry
    {
        public unsafe JalmebexGenEnumEntry(Jalmebex.GenICam.JalmebexGenEnumEntry* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            ptr = p;
        }

        /// <summary>
        /// The entry's symbolic value, which JalmebexGenEnum.ValueString takes.
        /// </summary>
        public unsafe string ValueString
        {
            // new string(char*) copies the native text up to its null character, so the caller
            // gets its own string rather than a view of native memory.
            get { return new string(GenCollection.JalmebexGenEnumEntry_ValueStringGet(ptr)); }
        }
    }

    public partial class JalmebexGenEnum
    {
        public unsafe JalmebexGenEnum(Jalmebex.GenICam.JalmebexGenEnum* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            ptr = p;
            // Entries are wrapped once, in native order from 0 to count - 1, and share the enum's
            // collection c; a count of 0 leaves the list empty.
            entries = new List<JalmebexGenEnumEntry>();
            long count = GenCollection.JalmebexGenEnum_EntriesCountGet(ptr);
            for (long i = 0; i < count; i++)
            {
                entries.Add(new JalmebexGenEnumEntry(GenCollection.JalmebexGenEnum_EntryGet(ptr, i), c));
            }
        }

        /// <summary>
        /// The symbolic value of the current entry; setting it selects the entry of that value.
        /// </summary>
        public unsafe string ValueString
        {
            get { return new string(GenCollection.JalmebexGenEnum_ValueStringGet(ptr)); }
            set
            {
                // fixed pins the string and hands the native setter a pointer to its
                // null-terminated characters; that pointer is usable only inside this block.
                fixed (char* text = value)
                {
                    GenCollection.JalmebexGenEnum_ValueStringSet(ptr, text);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Entries are disposed only on an explicit dispose, while base.Dispose runs in both
            // cases.
            if (disposing)
            {
                foreach (var entry in entries) entry.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public partial class JalmebexGenFloat
    {
        public unsafe JalmebexGenFloat(Jalmebex.GenICam.JalmebexGenFloat* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            ptr = p;
        }

        /// <summary>
        /// Returns the unit of the value
        /// </summary>
        public unsafe string Unit
        {
            get { return new string(GenCollection.JalmebexGenFloat_UnitGet(ptr)); }
        }
    }

    public partial class JalmebexGenInteger
    {
        public unsafe JalmebexGenInteger(Jalmebex.GenICam.JalmebexGenInteger* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            ptr = p;
        }

        /// <summary>
        /// Returns the unit of the value
        /// </summary>
        public unsafe string Unit
        {
            get { return new string(GenCollection.JalmebexGenInteger_UnitGet(ptr)); }
        }
    }

    public partial class JalmebexGenString
    {
        public unsafe JalmebexGenString(Jalmebex.GenICam.JalmebexGenString* p, IGenCollection c)
            : base((Jalmebex.GenICam.IGenParameter*)p, c)
        {
            ptr = p;
        }

        public unsafe string Value
        {
            // Reading returns a copy of the native text; setting passes the pinned string the same
            // way JalmebexGenEnum.ValueString does.
            get { return new string(GenCollection.JalmebexGenString_ValueGet(ptr)); }
            set
            {
                fixed (char* text = value)
                {
                    GenCollection.JalmebexGenString_ValueSet(ptr, text);
                }
            }
        }
    }

    public sealed partial class JalmebexGenCollection : IDisposable
    {
        /// <summary>
        /// Wraps every node of the native node map once, by its kind; the root category and the
        /// categories under it are among them.
        /// </summary>
        public unsafe JalmebexGenCollection(Jalmebex.GenICam.IGenCollection* p)
        {
            ptr = p;
            parameters = new Dictionary<string, IParameter>();
            categories = new Dictionary<string, IGenCategory>();
            booleans = new Dictionary<string, JalmebexGenBoolean>();
            commands = new Dictionary<string, JalmebexGenCommand>();
            enums = new Dictionary<string, JalmebexGenEnum>();
            floats = new Dictionary<string, JalmebexGenFloat>();
            integers = new Dictionary<string, JalmebexGenInteger>();
            strings = new Dictionary<string, JalmebexGenString>();
            // The node count is read once, and each node is then fetched by its index.
            long count = GenCollection.IGenCollection_CountGet(ptr);
            for (long i = 0; i < count; i++)
            {
                var node = GenCollection.IGenCollection_NodeGet(ptr, i);
                // Node types not listed in this switch are skipped and end up in no dictionary.
                switch (GenCollection.IGenParameter_TypeGet(node))
                {
                    case Jalmebex.GenICam.GenParameterType.Category:
                        // Every wrapper is handed this collection as its IGenCollection.
                        Add(categories, new JalmebexGenCategory((Jalmebex.GenICam.JalmebexGenCategory*)node, this));
                        break;
                    case Jalmebex.GenICam.GenParameterType.Boolean:
                        Add(booleans, new JalmebexGenBoolean((Jalmebex.GenICam.JalmebexGenBoolean*)node, this));
                        break;
                    case Jalmebex.GenICam.GenParameterType.Command:
                        Add(commands, new JalmebexGenCommand((Jalmebex.GenICam.JalmebexGenCommand*)node, this));
                        break;
                    case Jalmebex.GenICam.GenParameterType.Enum:
                        Add(enums, new JalmebexGenEnum((Jalmebex.GenICam.JalmebexGenEnum*)node, this));
                        break;
                    case Jalmebex.GenICam.GenParameterType.Float:
                        Add(floats, new JalmebexGenFloat((Jalmebex.GenICam.JalmebexGenFloat*)node, this));
                        break;
                    case Jalmebex.GenICam.GenParameterType.Integer:
                        Add(integers, new JalmebexGenInteger((Jalmebex.GenICam.JalmebexGenInteger*)node, this));
                        break;
                    case Jalmebex.GenICam.GenParameterType.String:
                        Add(strings, new JalmebexGenString((Jalmebex.GenICam.JalmebexGenString*)node, this));
                        break;
                }
            }
        }

        private void Add<T>(Dictionary<string, T> kind, T parameter) where T : IParameter
        {
            // Dictionary.Add throws ArgumentException for a name already present, so a second node
            // with the same name stops construction. The name goes into its kind's dictionary
            // first and then into parameters.
            kind.Add(parameter.Name, parameter);
            parameters.Add(parameter.Name, parameter);
        }

        /// <summary>
        /// Releases every parameter's update callback.
        /// </summary>
        public void Dispose()
        {
            // parameters holds every wrapper of every kind, because Add files each one there, so
            // this single loop reaches them all.
            foreach (IDisposable parameter in parameters.Values)
            {
                parameter.Dispose();
            }
        }
    }
}
