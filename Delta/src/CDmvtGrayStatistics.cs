namespace Delta
{
    /// <summary>
    /// 灰度统计操作算法类
    /// </summary>
    public class CDmvtGrayStatistics
    {
    }
}
