/*
 * What every wrapped node offers: its names, visibility, access flags, text conversion and an
 * event raised on update.
 */
using System;

namespace DaldaRel
{
    public interface IParameter
    {
        string Name { get; }
        string DisplayName { get; }
        JalmebexGenVisibility Visibility { get; }
        bool IsAvailable { get; }
        bool IsReadable { get; }
        bool IsWritable { get; }
        void FromString(string value);
        string ToString();
        event EventHandler<ParameterUpdatedEventArgs> OnParameterUpdated;
    }
}
