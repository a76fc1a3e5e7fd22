using System.Collections.Generic;
using System.Transactions;
using xxdb = System.Collections.Generic.Dictionary<object, object>;
namespace fundssecuritiesflush
{
    public partial class fundssecurities:Business.BllDisposable
    {
        /// <summary>
        /// Takes no arguments and does no setup; the base class owns disposal.
        /// </summary>
        public fundssecurities()
        {

        }
    }
}
