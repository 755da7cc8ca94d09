// Stand-in for the native camera SDK's records beneath DaldaRel. Statuses, camera infos and
// images are real unmanaged memory in these layouts; the other records are only ever handled
// through pointers, which are GCHandle handles of the simulated camera's objects.
namespace Dmvcm
{
    public unsafe struct readonly_string
    {
        public char* Chars;
    }

    public struct DmvcmStatus
    {
        public int Code;
        public readonly_string Description;
    }

    public struct DmvcmSystem
    {
    }

    public struct DmvcmDevice
    {
    }

    public unsafe struct CameraInfo
    {
        public fixed byte MAC[6];
        public fixed byte IP[4];
        public fixed char ModelName[32];
        public fixed char SerialNumber[32];
        public fixed char UserDefinedName[32];
    }

    public unsafe struct DmvcmImage
    {
        public int Width;
        public int Height;
        public byte* Buffer;
    }
}

namespace Jalmebex
{
    public unsafe struct ParameterUpdateEventArgs
    {
        public GenICam.IGenParameter* Parameter;
    }
}

namespace Jalmebex.GenICam
{
    public enum GenParameterType
    {
        Category,
        Boolean,
        Command,
        Enum,
        EnumEntry,
        Float,
        Integer,
        String
    }

    public struct IGenParameter
    {
    }

    public struct IGenCollection
    {
    }

    public struct JalmebexGenCategory
    {
    }

    public struct JalmebexGenBoolean
    {
    }

    public struct JalmebexGenCommand
    {
    }

    public struct JalmebexGenEnum
    {
    }

    public struct JalmebexGenEnumEntry
    {
    }

    public struct JalmebexGenFloat
    {
    }

    public struct JalmebexGenInteger
    {
    }

    public struct JalmebexGenString
    {
    }
}
