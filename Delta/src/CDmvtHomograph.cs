namespace Delta
{
    /// <summary>
    /// 4点匹配类
    /// </summary>
    public class CDmvtHomographyFourPoints
    {
    }

    /// <summary>
    /// 图像匹配类
    /// </summary>
    public class CDmvtImageMapping
    {
    }
}
