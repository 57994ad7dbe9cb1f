/*
 * Request and response carriers for data fetches: FetchRequest describes what to fetch and for
 * whom, and FetchResponse pairs a status, data and optional error with the request it answers.
 */
namespace DataLayer
{
    #region FetchRequestDesc

    public class FetchRequest
    {
        protected FetchRequest()
        {
        }

        public string ObjectId { get; set; }

        public IDataOwner Sender { get; set; }

        public FetchRequestType Type { get; set; }

        public string Condition { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// The constructor is protected, so outside subclasses this factory is how a request is
        /// built; Condition defaults to an empty string.
        /// </summary>
        public static FetchRequest Create(string objectId, string dataPath, IDataOwner sender, FetchRequestType type,
            string condition = "")
        {
            return new FetchRequest
            {
                ObjectId = objectId,
                Sender = sender,
                Type = type,
                Path = dataPath,
                Condition = condition
            };
        }
    }

    #endregion

    #region FetchResult

    public class FetchResponseError
    {
        protected FetchResponseError()
        {
        }

        public FetchResponseError(FetchResponseErrorCode code, string message = "")
        {
            Code = code;
            Message = message;
        }

        public FetchResponseErrorCode Code { get; set; }
        public string Message { get; set; }
    }

    public class FetchResponse
    {
        private FetchRequest _request;


        public FetchResponse(FetchRequest request)
        {
            _request = request;
        }

        public FetchResponseStatus Status { get; set; }

        public RawData Data { get; set; }

        public FetchResponseError Error { get; set; }

        /// <summary>
        /// Read-only access to the request passed to the constructor.
        /// </summary>
        public FetchRequest request
        {
            get{ return _request; }
        }
    }

    #endregion
}
