/*
 * GL account row; the tests' account checks match values in AccountID.
 */
namespace LorbeRia.Entities.DataStore
{
    public class ts_Finance_ChartOfAccount
    {
        public int ID { get; set; }
        public string AccountID { get; set; }
    }
}
