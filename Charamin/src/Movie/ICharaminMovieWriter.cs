namespace Charamin.Movie
{
    /// <summary>
    /// A movie encoder (outside the project); the player keeps each one's settings in a file of its name.
    /// </summary>
    public interface ICharaminMovieWriter
    {
        string Name { get; }
        /// <summary>
        /// The object whose public fields are the encoder's settings.
        /// </summary>
        object SettingObject { get; }
    }
}
