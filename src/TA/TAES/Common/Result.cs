/*
 * Outcome of a business call: success flag, message and, for Result<T>, the value.
 */
namespace TA.TAES.Common
{
    public class Result
    {
        public bool IsSuccess { get; set; }
        public string ResultMessage { get; set; }
    }

    public class Result<T> : Result
    {
        public T Value { get; set; }
    }
}
