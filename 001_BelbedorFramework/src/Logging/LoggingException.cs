namespace Belbedor.Framework.Logging
{
	/// <summary>
	/// Raised when a logging configuration cannot be read.
	/// </summary>
	public class LoggingException : System.Exception
	{
		public LoggingException(string message)
			: base(message)
		{
		}

		public LoggingException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
