// Stand-in for the native GenICam node functions beneath DaldaRel's JalmebexGen* classes,
// run on the simulated camera's node map. Failed writes throw, as the native node layer does.
using System;
using System.Runtime.InteropServices;
using Dmvcm;
using Jalmebex.GenICam;

public static unsafe class GenCollection
{
    static Node N(void* node)
    {
        return Native.Target<Node>(node);
    }

    public static long IGenCollection_CountGet(IGenCollection* collection) { return Native.Target<Camera>(collection).Nodes.Count; }
    public static IGenParameter* IGenCollection_NodeGet(IGenCollection* collection, long index) { return (IGenParameter*)Native.Target<Camera>(collection).Nodes[(int)index].Handle; }

    public static GenParameterType IGenParameter_TypeGet(IGenParameter* p) { return N(p).Type; }
    public static char* IGenParameter_NameGet(IGenParameter* p) { var n = N(p); return n.ToNative(n.Name); }
    public static char* IGenParameter_DisplayNameGet(IGenParameter* p) { var n = N(p); return n.ToNative(n.Type == GenParameterType.EnumEntry ? n.Text : n.Name); }
    public static int IGenParameter_VisibilityGet(IGenParameter* p) { return N(p).Visibility; }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IGenParameter_IsAvailableGet(IGenParameter* p) { return N(p).Available; }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IGenParameter_IsReadableGet(IGenParameter* p) { var n = N(p); return n.Available && n.Type != GenParameterType.Command; }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IGenParameter_IsWritableGet(IGenParameter* p) { return N(p).IsWritable; }
    public static char* IGenParameter_ToString(IGenParameter* p) { var n = N(p); return n.ToNative(n.ToString()); }
    public static void IGenParameter_FromString(IGenParameter* p, char* value) { N(p).FromString(new string(value)); }
    public static void IGenParameter_UpdateCallbackRegister(IGenParameter* p, void* callback) { N(p).Register((IntPtr)callback, true); }
    public static void IGenParameter_UpdateCallbackUnregister(IGenParameter* p, void* callback) { N(p).Register((IntPtr)callback, false); }

    public static long JalmebexGenCategory_CountGet(JalmebexGenCategory* p) { return N(p).Children.Length; }
    public static IGenParameter* JalmebexGenCategory_NodeGet(JalmebexGenCategory* p, long index) { return (IGenParameter*)N(p).Children[index].Handle; }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool JalmebexGenBoolean_ValueGet(JalmebexGenBoolean* p) { return N(p).Value != 0; }
    public static void JalmebexGenBoolean_ValueSet(JalmebexGenBoolean* p, [MarshalAs(UnmanagedType.U1)] bool value) { var n = N(p); n.Set(true, () => n.Value = value ? 1 : 0); }

    public static void JalmebexGenCommand_Execute(JalmebexGenCommand* p) { N(p).Set(true, N(p).Run); }
    /// <summary>Commands run to their end inside Execute, so they are always done.</summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool JalmebexGenCommand_IsDoneGet(JalmebexGenCommand* p) { return true; }

    public static long JalmebexGenEnum_EntriesCountGet(JalmebexGenEnum* p) { return N(p).Children.Length; }
    public static JalmebexGenEnumEntry* JalmebexGenEnum_EntryGet(JalmebexGenEnum* p, long index) { return (JalmebexGenEnumEntry*)N(p).Children[index].Handle; }
    public static long JalmebexGenEnum_ValueInt64Get(JalmebexGenEnum* p) { return N(p).Value; }
    public static char* JalmebexGenEnum_ValueStringGet(JalmebexGenEnum* p) { var n = N(p); return n.ToNative(n.Entry.Text); }
    public static void JalmebexGenEnum_ValueStringSet(JalmebexGenEnum* p, char* value) { N(p).FromString(new string(value)); }
    public static long JalmebexGenEnumEntry_ValueInt64Get(JalmebexGenEnumEntry* p) { return N(p).Value; }
    public static char* JalmebexGenEnumEntry_ValueStringGet(JalmebexGenEnumEntry* p) { var n = N(p); return n.ToNative(n.Text); }

    public static double JalmebexGenFloat_IncGet(JalmebexGenFloat* p) { return 0; }
    public static double JalmebexGenFloat_MaxGet(JalmebexGenFloat* p) { return N(p).FloatMax; }
    public static double JalmebexGenFloat_MinGet(JalmebexGenFloat* p) { return N(p).FloatMin; }
    public static int JalmebexGenFloat_RepresentationGet(JalmebexGenFloat* p) { return N(p).Representation; }
    public static double JalmebexGenFloat_ValueDoubleGet(JalmebexGenFloat* p) { return N(p).Float; }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool JalmebexGenFloat_HasIncGet(JalmebexGenFloat* p) { return false; }
    public static int JalmebexGenFloat_IncModeGet(JalmebexGenFloat* p) { return Node.NoIncrement; }
    public static char* JalmebexGenFloat_UnitGet(JalmebexGenFloat* p) { var n = N(p); return n.ToNative(n.Unit); }

    public static long JalmebexGenInteger_IncGet(JalmebexGenInteger* p) { return N(p).Inc; }
    public static long JalmebexGenInteger_MaxGet(JalmebexGenInteger* p) { return N(p).Max(); }
    public static long JalmebexGenInteger_MinGet(JalmebexGenInteger* p) { return N(p).Min; }
    public static int JalmebexGenInteger_RepresentationGet(JalmebexGenInteger* p) { return N(p).Representation; }
    public static long JalmebexGenInteger_ValueInt64Get(JalmebexGenInteger* p) { return N(p).Value; }
    public static int JalmebexGenInteger_IncModeGet(JalmebexGenInteger* p) { return Node.FixedIncrement; }
    public static char* JalmebexGenInteger_UnitGet(JalmebexGenInteger* p) { var n = N(p); return n.ToNative(n.Unit); }

    public static long JalmebexGenString_MaxLengthGet(JalmebexGenString* p) { return N(p).MaxLength; }
    public static char* JalmebexGenString_ValueGet(JalmebexGenString* p) { var n = N(p); return n.ToNative(n.Text); }
    public static void JalmebexGenString_ValueSet(JalmebexGenString* p, char* value) { N(p).FromString(new string(value)); }
}
