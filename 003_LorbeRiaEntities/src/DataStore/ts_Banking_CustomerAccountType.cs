/*
 * Lookup row pairing an ID key with an AccountType value.
 */
namespace LorbeRia.Entities.DataStore
{
    public class ts_Banking_CustomerAccountType
    {
        public int ID { get; set; }
        public string AccountType { get; set; }
    }
}
