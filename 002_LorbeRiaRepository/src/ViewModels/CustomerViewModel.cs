/*
 * Holds one customer's profile as a flat set of string properties, with no validation, parsing or
 * computed members, so every value passes through exactly as assigned.
 */
namespace LorbeRia.Repository.ViewModels
{
    public class CustomerViewModel
    {
        public string customerCode { get; set; }
        public string customerType { get; set; }
        public string surname { get; set; }
        public string othername { get; set; }

        public string firstname { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Kept as a string rather than a DateTime, so no date format is enforced here and any
        /// parsing falls to the code that reads it.
        /// </summary>
        public string dateOfBirth { get; set; }
        public string placeOfBirth { get; set; }
        public string CMStatus { get; set; }
        public string gender { get; set; }
        public string mobilePhone { get; set; }
        public string modeOfID { get; set; }
        public string email { get; set; }
        public string nationality { get; set; }
        public string residence { get; set; }
        public string occupation { get; set; }
        public string branch { get; set; }
        public string company { get; set; }
        public string motherName { get; set; }
        public string maritalStatus { get; set; }
        public string sector { get; set; }
        public string customerCategory { get; set; }
        public string BVN { get; set; }

    }
}
