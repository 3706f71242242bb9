namespace BL.Utility
{
    public enum TestCategory
    {
        None,
        TestCases
    }

    /// <summary>
    /// Static and process-wide, so tests that set it cannot run in parallel.
    /// </summary>
    public static class GlobalConst
    {
        // In TestCases, the constraint map leaves the Valid constraints out.
        public static TestCategory TestCategories { get; set; }
    }
}
