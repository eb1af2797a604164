/*
 * Alert contact row; the tests look up the email by the customer code held in AccountNo.
 */
namespace LorbeRia.Entities.DataStore
{
    public class ts_Banking_CASAAlerts
    {
        public int ID { get; set; }
        public string AccountNo { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string CoyCode { get; set; }
        public string BrCode { get; set; }
    }
}
