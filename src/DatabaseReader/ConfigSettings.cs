/*
 * Query settings passed to ConfigManager.Get: a ConfigKeys plus audit fields, with IsActive
 * defaulting to 1.
 */
namespace IconFinder.DatabaseReader
{
    public class ConfigSettings : ConfigKeys
    {
        public long CreatedBy { get; set; }
        public long CreatedComputerId { get; set; }
        public long CreatedLocationId { get; set; }
        public long ModifiedBy { get; set; }
        public long ModifiedComputerId { get; set; }
        public long ModifiedLocationId { get; set; }
        public short IsActive = 1;
    }
}
