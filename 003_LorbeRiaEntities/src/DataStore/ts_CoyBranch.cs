/*
 * Branch row; the tests' branch check matches values in brID.
 */
namespace LorbeRia.Entities.DataStore
{
    public class ts_CoyBranch
    {
        public int ID { get; set; }
        public string brID { get; set; }
    }
}
