// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Search.Errors
{
    /// <summary>
    /// An error or warning a search reports to the user.
    /// </summary>
    public class CustomSearchError
    {
        public SearchErrorType ErrorType { get; set; }

        public string Message { get; set; }
    }

    public enum SearchErrorType
    {
        Error,
        Warning
    }
}
