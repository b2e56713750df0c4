namespace SOLRELIO.DTM
{
    /// <summary>
    /// Cancel flag of a running upload or download: IDtmOnlineParameter.CancelAction sets it, the
    /// worker polls it between steps.
    /// </summary>
    public class CancellationToken
    {
        private volatile bool _IsCancellationRequested;

        public bool IsCancellationRequested
        {
            get { return _IsCancellationRequested; }
        }

        public void Cancel()
        {
            _IsCancellationRequested = true;
        }
    }
}
