using System.Net;
using Belbedor.Framework.Wcf;
using System.Runtime.Serialization;

namespace Belbedor.API.Exceptions
{
  /// <summary>
  /// Describes a fault that occured when attempting to authenticate with Belbedor.
  /// </summary>
  [HttpStatusProvidingException(HttpStatusCode.Unauthorized, "Failed to authenticate with Belbedor.")]
  [FaultProvidingException("FaultDetail")]
  public class AuthenticationException : APIExceptionBase
  {
    #region Constructor
    /// <summary>
    /// Every instance carries an empty detail so the fault always has a serializable body; it maps
    /// to HTTP 401.
    /// </summary>
    public AuthenticationException()
    {
      this.FaultDetail = new AuthenticationFaultDetail();
    }
    #endregion

    #region Public Properties

    public AuthenticationFaultDetail FaultDetail { get; private set; }
    #endregion
  }

  [DataContract]
  public class AuthenticationFaultDetail
  {
    #region Constructor
    /// <summary>
    /// Needed by the data contract serializer.
    /// </summary>
    public AuthenticationFaultDetail()
    {
      // Parameterless constructor for serialization.
    }
    #endregion
  }
}
