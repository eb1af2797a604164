/*
 * Row holding MisCode; the tests' isMisCodeValid check matches values there.
 */
namespace LorbeRia.Entities.DataStore
{
    public class ts_Mis_Info
    {
        public int ID { get; set; }
        public string MisCode { get; set; }
    }
}
