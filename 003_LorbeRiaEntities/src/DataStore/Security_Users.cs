/*
 * Staff user row; the tests' user check finds values in StaffName.
 */
namespace LorbeRia.Entities.DataStore
{
    public class Security_Users
    {
        public int ID { get; set; }
        public string StaffName { get; set; }
    }
}
