/*
 * Maps the existing dbo tables ICONS and DYNAMICLAUNCH for Entity Framework 6, through a context
 * built from a full connection string. The static constructor runs before the first instance, so
 * its initializer setting holds for every IconEntities context.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace IconFinder.DAL
{
    /// <summary>
    /// Entity Framework context over an existing practice database; it never creates or migrates it.
    /// </summary>
    public class IconEntities : DbContext
    {
        static IconEntities()
        {
            // A null initializer turns off every first-use step, the compatibility check included,
            // so the tables must already exist with columns that match these classes.
            Database.SetInitializer<IconEntities>(null);
        }

        public IconEntities(string connectionString) : base(connectionString)
        {
        }

        public DbSet<ICONS> ICONS { get; set; }
        public DbSet<DYNAMICLAUNCH> DYNAMICLAUNCH { get; set; }
    }

    [Table("ICONS", Schema = "dbo")]
    public class ICONS
    {
        /// <summary>
        /// The name fits no key convention, so [Key] is needed; as a single int key, Entity
        /// Framework also treats it as filled in by the database on insert.
        /// </summary>
        [Key]
        public int ICONKEY { get; set; }
        public string NAME { get; set; }
        public byte[] IMAGE { get; set; }
        public bool FACTIVE { get; set; }
    }

    [Table("DYNAMICLAUNCH", Schema = "dbo")]
    public class DYNAMICLAUNCH
    {
        /// <summary>
        /// ID becomes the key by convention, with no attribute.
        /// </summary>
        public int ID { get; set; }
        public string LAUNCHPAGE { get; set; }
        public int GROUPNUMBER { get; set; }
        public int SUBGROUPNUMBER { get; set; }
        public int GROUPSEQ { get; set; }
        public int SUBGROUPSEQ { get; set; }
        public string SECURITYKEY { get; set; }
        public int CATEGORY { get; set; }
        public string DISPLAYTEXT { get; set; }
        public int ICONSIZE { get; set; }
        public string ICONKEY { get; set; }
        public string ACTION { get; set; }
        public string NAVIGATETYPE { get; set; }
        public string HINT { get; set; }
        public int TRANSEQ { get; set; }
        public string TRANCODE { get; set; }
        public DateTime CREATEDTIME { get; set; }
        public string USERNAME { get; set; }
        public bool FACTIVE { get; set; }
        public bool ISFAVORITE { get; set; }
    }
}
