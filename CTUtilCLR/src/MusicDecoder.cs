/*
 * Declares an empty public MusicDecoder class with no members.
 */
namespace CTUtilCLR
{
    public class MusicDecoder
    {
    }
}
