/*
 * WCF contract for administering users and groups: it reads, creates, updates and deletes user
 * accounts and groups, changes a user's password, and reads or sets a user's group memberships.
 * Every call declares an authentication fault. Calls that address an existing user or group by
 * identifier, name or record also declare an identifier fault, while listing and creating declare
 * only the authentication fault. No permission fault is declared anywhere in this contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "UserAccount")]
    public interface IUserAccount
    {
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        Dto.UserAccount GetUser(Int32 userId);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        Dto.UserAccount GetUserByName(string userName);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        IList<Dto.UserAccount> GetUsers();

        /// <summary>
        /// Returns a UserAccount rather than void and declares only the authentication fault,
        /// unlike UpdateUser, which also declares an identifier fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        Dto.UserAccount CreateUser(Dto.UserAccount user);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        Dto.UserAccount UpdateUser(Dto.UserAccount user);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        void DeleteUser(Int32 userId);

        /// <summary>
        /// The password travels as a plain string next to the user identifier, and an unknown
        /// userId is reported through the identifier fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        void ChangePassword(Int32 userId, string password);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        IList<Group> GetUsersGroups(Int32 userId);

        /// <summary>
        /// Takes group identifiers rather than Group records, the reverse of GetUsersGroups, which
        /// returns full Group objects.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        void SetUsersGroups(Int32 userId, IList<int> groupIds);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        Group GetGroup(Int32 groupId);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        Group GetGroupByName(string groupName);

        /// <summary>
        /// Returns UserAccount records for one group, the group-side counterpart of GetUsersGroups.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        IList<Dto.UserAccount> GetGroupMembers(Int32 groupId);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        IList<Group> GetGroups();

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        Group CreateGroup(Group group);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        Group UpdateGroup(Group group);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        void DeleteGroup(Int32 groupId);
    }
}
