/*
 * Part of a class deriving from Business.BllDisposable, with an empty constructor.
 */
namespace fundssecuritiesflush
{
    public partial class fundssecurities:Business.BllDisposable
    {
        /// <summary>
        /// Only the implicit parameterless base constructor call runs here.
        /// </summary>
        public fundssecurities()
        {

        }
    }
}
