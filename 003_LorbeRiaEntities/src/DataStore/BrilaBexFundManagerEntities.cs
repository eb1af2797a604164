/*
 * Entity Framework context over the main banking database, named by the
 * BrilaBexFundManagerEntities connection string. It maps each entity class to a table of the same
 * name. It calls stored procedures through the underlying ObjectContext, turning each {0}-style
 * placeholder into a bound parameter. Query methods return rows filled into the result classes by
 * column name, and command methods return the affected-row count. No initializer runs, so the
 * schema must already exist.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.ModelConfiguration.Conventions;

    public class BrilaBexFundManagerEntities : DbContext
    {
        static BrilaBexFundManagerEntities()
        {
            // A null initializer stops Entity Framework from creating or checking the schema on
            // first use.
            Database.SetInitializer<BrilaBexFundManagerEntities>(null);
        }

        public BrilaBexFundManagerEntities()
            : base("name=BrilaBexFundManagerEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, table names would be pluralised, so ts_CoyBranch would be looked up as
            // ts_CoyBranches.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }

        public virtual DbSet<ts_FinanceCurrentDate> ts_FinanceCurrentDate { get; set; }
        public virtual DbSet<ts_Banking_CustomerAccountType> ts_Banking_CustomerAccountType { get; set; }
        public virtual DbSet<ts_Banking_Customers> ts_Banking_Customers { get; set; }
        public virtual DbSet<ts_Banking_CASAAlerts> ts_Banking_CASAAlerts { get; set; }
        public virtual DbSet<ts_Banking_CASA> ts_Banking_CASA { get; set; }
        public virtual DbSet<ts_Finance_Transaction> ts_Finance_Transaction { get; set; }
        public virtual DbSet<ts_Finance_CounterpartyTransaction> ts_Finance_CounterpartyTransaction { get; set; }
        public virtual DbSet<ts_Finance_ChartOfAccount> ts_Finance_ChartOfAccount { get; set; }
        public virtual DbSet<ts_Mis_Info> ts_Mis_Info { get; set; }
        public virtual DbSet<Security_Users> Security_Users { get; set; }
        public virtual DbSet<ts_CoyBranch> ts_CoyBranch { get; set; }
        public virtual DbSet<ts_CompanyInfo> ts_CompanyInfo { get; set; }
        public virtual DbSet<APIRawTransaction> APIRawTransactions { get; set; }

        /// <summary>
        /// The ObjectContext underneath this DbContext, used for ExecuteStoreQuery and
        /// ExecuteStoreCommand.
        /// </summary>
        private ObjectContext StoreContext
        {
            get
            {
                return ((IObjectContextAdapter)this).ObjectContext;
            }
        }

        public virtual ObjectResult<string> GetNubanAccountNumber(string accountType)
        {
            // The query runs when this method is called, and the ObjectResult can be enumerated
            // only once, so a caller that needs the rows twice must copy them first.
            return StoreContext.ExecuteStoreQuery<string>("CALL GetNubanAccountNumber({0})", accountType);
        }

        public virtual ObjectResult<CustomerList_Result1> CustomerList()
        {
            return StoreContext.ExecuteStoreQuery<CustomerList_Result1>("CALL CustomerList()");
        }

        public virtual ObjectResult<spd_Banking_CreditStatusByBVN_Result> spd_Banking_CreditStatusByBVN(string bVN)
        {
            return StoreContext.ExecuteStoreQuery<spd_Banking_CreditStatusByBVN_Result>("CALL spd_Banking_CreditStatusByBVN({0})", bVN);
        }

        public virtual ObjectResult<spd_ViewRepaymentSchedule_Result2> spd_ViewRepaymentSchedule(string accountNo)
        {
            return StoreContext.ExecuteStoreQuery<spd_ViewRepaymentSchedule_Result2>("CALL spd_ViewRepaymentSchedule({0})", accountNo);
        }

        public virtual int spd_LoanAccountApplication(string customer, decimal amount, int? tenor, decimal? rate, DateTime effectiveDate, string paymentFrequency, string productType)
        {
            // Arguments bind in order to {0} through {6}; the return value is the affected-row
            // count, not a result set.
            return StoreContext.ExecuteStoreCommand("CALL spd_LoanAccountApplication({0}, {1}, {2}, {3}, {4}, {5}, {6})", customer, amount, tenor, rate, effectiveDate, paymentFrequency, productType);
        }

        public virtual int sp_GenerateCustCode(string customerId)
        {
            // Returns the affected-row count reported for the procedure call.
            return StoreContext.ExecuteStoreCommand("CALL sp_GenerateCustCode({0})", customerId);
        }

        public virtual ObjectResult<sp_LoanStatementforAPI_Result> sp_LoanStatementforAPI(string accountNo)
        {
            return StoreContext.ExecuteStoreQuery<sp_LoanStatementforAPI_Result>("CALL sp_LoanStatementforAPI({0})", accountNo);
        }
    }
}
