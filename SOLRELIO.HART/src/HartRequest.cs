using System.Linq;

using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// request with command information and values to read or write
    /// </summary>
    public class HartRequest
    {
        private ChannelQuery _Query;
        /// <summary>
        /// The retry count is stored as given; no range is enforced.
        /// </summary>
        private int _MaxRetry;
        private AsyncQueryResult _AsyncResult;
        /// <summary>
        /// query
        /// </summary>
        public ChannelQuery Query
        {
            get { return _Query; }
            set { _Query = value; }
        }
        /// <summary>
        /// num of retrys
        /// </summary>
        public int MaxRetry
        {
            get { return _MaxRetry; }
            set { _MaxRetry = value; }
        }
        /// <summary>
        /// results
        /// </summary>
        public AsyncQueryResult AsyncResult
        {
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public HartRequest() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="query">Query received from the channel.</param>
        /// <param name="maxRetry">Maximum number of retries</param>
        /// <param name="asyncRequest">The asynchronous request of the query.</param>
        public HartRequest(ChannelQuery query, int maxRetry, AsyncQueryResult asyncRequest) 
        {
            //check the query
            Guard.ArgumentNotNull(query, "query");
            Guard.ArgumentNotNull(maxRetry, "maxRetry");
            Guard.ArgumentNotNull(asyncRequest, "asyncRequest");
            
            // The default constructor leaves all three fields unset, so callers using it must set
            // the properties before the request is used.
            _Query = query;
            _MaxRetry = maxRetry;
            _AsyncResult = asyncRequest;
        
        }

    }
}
