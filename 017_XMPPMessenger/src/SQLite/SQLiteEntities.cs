/*
 * Entity Framework context bound to the connection string named SQLiteEntities, exposing one DbSet
 * per row type.
 */
namespace XMPPMessenger.SQLite
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class SQLiteEntities : DbContext
    {
        /// <summary>
        /// SettingsDatabaseManager creates a new instance for every operation and disposes it
        /// afterwards.
        /// </summary>
        public SQLiteEntities()
            : base("name=SQLiteEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here makes Entity Framework refuse to build the model by Code First, so the
            // model must come from the mapping the connection string refers to.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<Global> Globals { get; set; }
        public virtual DbSet<Attachment> Attachments { get; set; }
        public virtual DbSet<Contact> Contacts { get; set; }
        public virtual DbSet<RosterItem> RosterItems { get; set; }
    }
}
