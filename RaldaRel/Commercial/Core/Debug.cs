namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// Debug messages of the store's background work, written to the trace of a debug build.
    /// </summary>
    public static class Debug
    {
        public static void DebugPrint(string category, string message)
        {
            System.Diagnostics.Debug.WriteLine(message, category);
        }
    }
}
