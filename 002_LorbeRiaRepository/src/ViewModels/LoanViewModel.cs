/*
 * Holds a loan's stored fields plus three read-only properties that format them for display.
 */
namespace LorbeRia.Repository.ViewModels
{
    using System;
    using System.Linq;
    public class LoanViewModel
    {
        public int LoanId { get; set; }
        public string RefNumber { get; set; }

        public string CSName { get; set; }
        public string CName { get; set; }
        public string CFName { get; set; }

        public string CCCode { get; set; }

        public string benficiaryName
        {
            // Joins CName, CFName and CSName in that order, skipping null or blank parts and
            // trimming each, so " Ada ", null, "Obi" gives "Ada Obi" and all blank gives an empty
            // string.
            get { return string.Join(" ", new[] { CName, CFName, CSName }.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim())); }
        }

        public string loanAmount
        {
            // Two decimals with current-culture group separators, so 1234567.5 renders as
            // 1,234,567.50 under en-US.
            get { return string.Format("{0:#,##0.00}", principal); }
        }

        public string commenceDate
        {
            // An unset effectiveDate formats DateTime.MinValue.
            get { return effectiveDate.ToString("dd-MM-yyyy");}
        }

        public string productName { get; set; }
        public int Tenor { get; set; }
        public decimal rate { get; set; }
        public int installment { get; set; }
        public DateTime effectiveDate { get; set; }
        public DateTime TerminalDate { get; set; }
        public decimal principal { get; set; }
        public decimal? outstandingPrincipal { get; set; }
        public string currentAccount { get; set; }
        public string openingComment { get; set; }


    }
}
