namespace Dalmeren.Base
{
    /// <summary>
    /// Outcome of a call: the value, whether it succeeded and, on failure, why.
    /// </summary>
    public class Result<T>
    {
        public T Value { get; set; }
        public bool Success { get; set; }
        public string ErrorDescription { get; set; }
    }
}
