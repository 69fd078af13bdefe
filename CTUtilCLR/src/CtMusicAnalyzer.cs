namespace CTUtilCLR
{
    /// <summary>
    /// 楽曲の解析を行うクラス
    /// </summary>
    public class CtMusicAnalyzer
    {
    }
}
