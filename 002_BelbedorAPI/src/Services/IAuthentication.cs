/*
 * Declares the WCF contract for signing in and out. Seven login operations each return a
 * LoginResponse and differ only in which of library alias, username, password, token and
 * BelbeDorModule they take. IsLoggedIn and Logout take no arguments, so they act on the caller's
 * call context. No operation here declares a typed fault.
 */
using System.ServiceModel;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services {
  /// <summary>
  /// WCF service for Authentication operations
  /// </summary>
  [ServiceContract(Namespace = "http://belbedor.api", Name = "Authentication")]
  public interface IAuthentication {

    [OperationContract()]
    LoginResponse ApiLogin(string username, string password, string token);

    /// <summary>
    /// WCF rejects two operations with the same name in one contract, so each login variant needs
    /// its own method name rather than an overload.
    /// </summary>
    [OperationContract()]
    LoginResponse Login(string libraryAlias, string username, string password);

    [OperationContract()]
    LoginResponse LoginEx(string libraryAlias, string username, string password, BelbeDorModule moduleType);

    [OperationContract()]
    LoginResponse LoginWithActiveDirectory(string libraryAlias);

    [OperationContract()]
    LoginResponse LoginWithActiveDirectoryEx(string libraryAlias, BelbeDorModule moduleType);

    [OperationContract()]
    LoginResponse LoginWithRemoteActiveDirectory(string libraryAlias, string username, string password);

    [OperationContract()]
    LoginResponse LoginWithRemoteActiveDirectoryEx(string libraryAlias, string username, string password, BelbeDorModule moduleType);

    [OperationContract()]
    bool IsLoggedIn();

    [OperationContract()]
    void Logout();
  }
}
