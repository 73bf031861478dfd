namespace IconFinder.Common
{
    /// <summary>
    /// The run's arguments, as Program stores them, and the shared log.
    /// </summary>
    public static class GlobalVariables
    {
        public static string ImgDirectory { get; set; }
        public static string IconKey { get; set; }
        public static string Description { get; set; }
        public static string FormatCode { get; set; }
        public static string FORMTYPE { get; set; }
        public static string LAUNCHDATA { get; set; }

        public static Medtech.Global.LogManager logManager = new Medtech.Global.LogManager();
    }
}
