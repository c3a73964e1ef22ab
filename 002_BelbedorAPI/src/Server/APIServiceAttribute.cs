using System;

namespace Belbedor.API.Server
{
  /// <summary>
  /// Describes a WCF service for mapping WCF service types to the Belbedor API.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
  class APIServiceAttribute : Attribute
  {
    /// <summary>
    /// Gets or sets the address of the service.
    /// Addresses are relative to the base address of the hosting application and
    /// are only used when hosting services in a standalone WCF host which auto-assigns
    /// services to the found WCF service interfaces and is only included for testing.
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// Gets or sets the contract type for the service.
    /// </summary>
    public Type Contract { get; set; }
  }
}
