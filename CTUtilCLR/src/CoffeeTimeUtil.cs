/*
 * Static pass-throughs to the native library's start and exit calls, where Initialize passes null.
 */
namespace CTUtilCLR
{
    public class CoffeeTimeUtil
    {
        public unsafe static void Initialize()
        {
            CoffeeTimeLib.CT_InitCoffeeTimeLib(null);
        }

        public static void Exit()
        {
            CoffeeTimeLib.CT_ExitCoffeeTimeLib();
        }
    }
}
