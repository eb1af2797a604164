/*
 * Company row; the tests' company check matches values in coyID.
 */
namespace LorbeRia.Entities.DataStore
{
    public class ts_CompanyInfo
    {
        public int ID { get; set; }
        public string coyID { get; set; }
    }
}
