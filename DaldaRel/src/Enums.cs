namespace DaldaRel
{
    public enum JalmebexGenRepresentation
    {
        Linear,
        Logarithmic,
        Boolean,
        PureNumber,
        HexNumber,
        IPV4Address,
        MACAddress,
        Undefined
    }

    public enum JalmebexGenIncMode
    {
        None,
        Fixed,
        List
    }

    /// <summary>
    /// Ordered from the fewest parameters shown to the most hidden, so levels compare with &lt;= and &gt;=.
    /// </summary>
    public enum JalmebexGenVisibility
    {
        Beginner,
        Expert,
        Guru,
        Invisible
    }

    /// <summary>
    /// Success and Pending are no failure; every other code is.
    /// </summary>
    public enum DmvcmStatusCode
    {
        Success,
        Pending,
        NotConnected,
        NotOpen
    }
}
