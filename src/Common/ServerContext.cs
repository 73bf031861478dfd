namespace IconFinder.Common
{
    /// <summary>
    /// Where ConfigClient reads the configuration: the config database and the customer.
    /// </summary>
    public static class ServerContext
    {
        public static long CustomerId { get; set; }
        public static string ConfigManagerConnectionString { get; set; }
    }

    /// <summary>
    /// The practice the program works for; CustomerCode is the practice code as DBSettings.xml
    /// writes it.
    /// </summary>
    public static class ApplicationContexts
    {
        public static long CustomerId { get; set; }
        public static string CustomerCode { get; set; }
    }
}
