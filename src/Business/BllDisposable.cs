using System;

namespace Business
{
    /// <summary>
    /// Base of the business classes: owns their disposal, so a host can wrap each call's object
    /// in a using block.
    /// </summary>
    public class BllDisposable : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool tlDisposing)
        {
        }
    }
}
