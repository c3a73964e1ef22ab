/*
 * Creates WCF service hosts for the API. When hosting asks for a service type, the factory fetches
 * the matching service object from the shared ServerApplicationContext. It then wraps that object
 * in an APIServiceHost together with the loaded server configuration and the given base addresses.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Description;
using System.Configuration;
using Belbedor.API.Configuration;
using Belbedor.API.Services;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;
using System.Dynamic;
using Belbedor.API;
using Belbedor.Framework.Util;
using System.Web;
using BelbeDor.Common;
using Belbedor.API.Exceptions;
using Belbedor.Framework.Logging;
using Belbedor.Framework.Authentication;
using Microsoft.Win32;
using System.Security.Principal;
using System.Collections.Concurrent;
using Belbedor.API.Security;

namespace Belbedor.API.Server
{
    class APIServiceHostFactory : ServiceHostFactory
    {
        public APIServiceHostFactory() : base() { }

        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            // The factory does not construct the service type itself. It passes the object held by
            // the application context on to the host.
            ServiceBase service = ServerApplicationContext.Instance.GetServiceInstance(serviceType);
            return new APIServiceHost(service, ServerApplicationContext.Instance.Configuration, baseAddresses);
        }
    }
}
