/*
 * Row shape filled from the CustomerList procedure, matching procedure columns to properties by
 * name. ID is not nullable, so a NULL ID column would make filling the row fail.
 */
namespace LorbeRia.Entities.DataStore
{
    public class CustomerList_Result1
    {
        public int ID { get; set; }
        public string CCode { get; set; }
        public string CTName { get; set; }
        public string CTitle { get; set; }
        public string CSName { get; set; }
        public string CFName { get; set; }
        public string CName { get; set; }
        public string CGender { get; set; }
        public string CMphone { get; set; }
        public string CPEmail { get; set; }
        public string FingerPrintID { get; set; }
        public string NubanAccountNumber { get; set; }
    }
}
