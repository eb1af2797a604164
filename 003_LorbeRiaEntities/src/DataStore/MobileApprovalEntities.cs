/*
 * Second Entity Framework context, on the MobileApprovalEntities connection string. It maps aspnet
 * users, membership passwords, customers and loans to tables of the same name. Like the main
 * context, it never creates the schema. It also maps ts_Banking_Customers but tracks its own
 * instances, separately from the other context.
 */
namespace LorbeRia.Entities.DataStore
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;

    public class MobileApprovalEntities : DbContext
    {
        static MobileApprovalEntities()
        {
            Database.SetInitializer<MobileApprovalEntities>(null);
        }

        public MobileApprovalEntities()
            : base("name=MobileApprovalEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }

        public virtual DbSet<aspnet_Users> aspnet_Users { get; set; }
        public virtual DbSet<aspnet_Membership> aspnet_Membership { get; set; }
        public virtual DbSet<ts_Banking_Customers> ts_Banking_Customers { get; set; }
        public virtual DbSet<ts_Banking_LoanLease> ts_Banking_LoanLease { get; set; }
    }
}
