/*
 * Exception for a failed object lock, keeping the object ID and username in a serializable fault
 * detail that the FaultProvidingException attribute names by property.
 */
using Belbedor.Framework.Wcf;
using System.Runtime.Serialization;
using Belbedor.API.Dto;

namespace Belbedor.API.Exceptions
{
	[FaultProvidingException("FaultDetail")]
	public class LockException : APIExceptionBase
	{
		public LockException()
		{
		}

		/// <summary>
		/// Both values go into the fault detail and into Data, so they also appear in the base
		/// Exception dictionary.
		/// </summary>
		public LockException(int objectId, string username)
            : this()
		{
			FaultDetail = new LockFaultDetail(objectId, username);

			Data["ObjectId"] = objectId;
			Data["Username"] = username;
		}

		/// <summary>
		/// Reads through FaultDetail, which only the two-argument constructor sets.
		/// </summary>
		public int ObjectId
		{
			get { return FaultDetail.ObjectId; }
		}

		public string Username
		{
			get { return FaultDetail.Username; }
		}

		public LockFaultDetail FaultDetail { get; private set; }

		public override string Message
		{
			get
			{
				return "Failed to lock an object.";
			}
		}
	}

	[DataContract(Namespace = Constants.FaultDataNamespace)]
	public class LockFaultDetail
	{
		[DataMember]
		public int ObjectId { get; private set; }
		[DataMember]
		public string Username { get; private set; }

		public LockFaultDetail()
		{
		}

		public LockFaultDetail(int objectId, string username)
			: this()
		{
			ObjectId = objectId;
			Username = username;
		}
	}
}
