using System;
using System.Linq;

namespace riskdetails
{
    public class riskinfo
    {
        /// <summary>
        /// Builds one narration line of a payment: the legend from the risk master followed by
        /// the instrument name, MICR, branch, bank, instrument number (or NEFT/RTGS/IMPS) and the
        /// payable amount, blank parts left out.
        /// </summary>
        public string PaymentnarrationLegend(string tcLegend, string tcInstname, string tcMicrcode, string tcBranchname, string tcBankname, string tcInstrumentno, string tcPayableamt)
        {
            string[] laParts = { tcLegend, tcInstname, tcMicrcode, tcBranchname, tcBankname, tcInstrumentno, tcPayableamt };
            return String.Join(" ", laParts.Where(lcPart => !String.IsNullOrWhiteSpace(lcPart)).Select(lcPart => lcPart.Trim()));
        }
    }
}
