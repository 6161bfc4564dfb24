using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using System;
using System.ServiceModel.Description;


namespace CalveZa
{
    public class OrganizationUtils
    {
        public IOrganizationService service = null;
        public string organization;
        public string crmServerName;
        public string crmServerPort;
        public string uriString;

        public OrganizationUtils() { }

        public OrganizationUtils(string[] args)
        {
            Initialize(args);
        }

        protected void Initialize(string[] args)
        {
            // Fewer than four arguments falls back to the built-in server, port and organization;
            // the fourth argument itself is never read.
            if (args.Length < 4)
            {
                organization = "AdventureWorksCycles";
                crmServerName = "nyc-dc1";
                crmServerPort = "81";
            }
            else
            {
                // Argument order is server, port, organization, which differs from the field order
                // here.
                organization = args[2];
                crmServerName = args[0];
                crmServerPort = args[1];
            }

            uriString = string.Format("http://{0}:{1}/{2}/XRMServices/2011/Organization.svc", crmServerName, crmServerPort, organization);
        }

        public IOrganizationService GetOrganization()
        {
            // Initialize must have run first, so the parameterless constructor leaves uriString
            // null and this throws.
            Uri baseAddress = new Uri(uriString);
            // Empty credentials with no user name or password set.
            ClientCredentials passwordCredentials = new ClientCredentials();

            OrganizationServiceProxy orgSProxy = new OrganizationServiceProxy(baseAddress, null, passwordCredentials, null);
            service = (IOrganizationService)orgSProxy;
            return service;
        }
    }
}
