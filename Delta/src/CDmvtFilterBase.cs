using System;

namespace Delta
{
    /// <summary>
    /// Base of the filters, which turn an image into another or change it in place.
    /// </summary>
    [Serializable]
    public class CDmvtFilterBase : CDmvtAlgoBase
    {
    }
}
