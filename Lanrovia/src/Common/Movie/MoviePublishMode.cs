namespace Lanrovia.Common.Movie
{
    /// <summary>
    /// Where a written dance movie goes; only the default exists.
    /// </summary>
    public enum MoviePublishMode
    {
        None,
    }
}
