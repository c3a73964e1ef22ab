/*
 * Exception that wraps any unexpected error from the API, keeping the inner exception's message,
 * stack trace and source as strings in a serializable fault detail named by the attribute.
 */
using System;
using System.Runtime.Serialization;
using Belbedor.Framework.Wcf;

namespace Belbedor.API.Exceptions
{
	[FaultProvidingException("FaultDetail")]
	public class UnexpectedException : APIExceptionBase
	{
		/// <summary>
		/// Here the detail exists but its three strings stay null.
		/// </summary>
		public UnexpectedException()
		{
			FaultDetail = new UnexpectedFaultDetail();
		}

		/// <summary>
		/// The inner exception is not passed to the base class, so its details survive only as the
		/// copied strings.
		/// </summary>
		public UnexpectedException(Exception innerException)
		{
			FaultDetail = new UnexpectedFaultDetail(innerException);
		}

		public override string Message
		{
			get
			{
				return "Unexpected exception occured in Belbedor API.";
			}
		}

		public UnexpectedFaultDetail FaultDetail { get; private set; }

		public string OriginalMessage
		{
			get { return FaultDetail.OriginalMessage; }
		}

		public string OriginalStackTrace
		{
			get { return FaultDetail.OriginalStackTrace; }
		}

		public string OriginalSource
		{
			get { return FaultDetail.OriginalSource; }
		}
	}

	[DataContract(Namespace = Dto.Constants.FaultDataNamespace)]
	public class UnexpectedFaultDetail
	{
		[DataMember]
		public string OriginalMessage { get; private set; }
		[DataMember]
		public string OriginalStackTrace { get; private set; }
		[DataMember]
		public string OriginalSource { get; private set; }

		public UnexpectedFaultDetail()
		{
		}

		/// <summary>
		/// Requires a non-null exception, because its members are read directly.
		/// </summary>
		public UnexpectedFaultDetail(Exception innerException)
		{
			OriginalMessage = innerException.Message;
			OriginalStackTrace = innerException.StackTrace;
			OriginalSource = innerException.Source;
		}
	}
}
