/*
 * Static initialize and update hooks, both with empty bodies.
 */
namespace nInput
{
    public static class tInput
    {
        public static void fInitialize()
        {
        }

        public static void fUpdate()
        {
        }
    }
}
