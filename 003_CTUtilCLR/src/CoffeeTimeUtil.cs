namespace CTUtilCLR
{
    public class CoffeeTimeUtil
    {
        /// <summary>
        /// Must run before the other native calls in this library; Exit releases what it sets up.
        /// </summary>
        public unsafe static void Initialize()
        {
            Module1.CT_InitCoffeeTimeLib(null);
        }

        public static void Exit()
        {
            Module1.CT_ExitCoffeeTimeLib();
        }
    }
}
