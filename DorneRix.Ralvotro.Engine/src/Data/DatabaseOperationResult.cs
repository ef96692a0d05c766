/*
 * Holds the outcome of a database operation: a success flag, a message and error detail.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
    public class DatabaseOperationResult
    {
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public string ErrorDetail { get; set; }
    }
}
