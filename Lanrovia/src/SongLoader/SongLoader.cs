/*
 * Declares a callback type that takes one SongLoadingEventArgs and returns nothing.
 */
namespace Lanrovia.SongLoader
{
    public delegate void SongLoadingCallback(SongLoadingEventArgs e);
}
