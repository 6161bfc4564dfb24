/*
 * Builds the address of an organization web service from command-line style arguments and opens an
 * SDK proxy to it. Initialize, run by the array constructor, fills the server, port and
 * organization fields and composes uriString from them. GetOrganization reads only uriString, so
 * after the parameterless constructor that field must be set before the call. Under Mono it hands
 * the proxy the endpoint configuration built by MonoOrganizationConfiguration. Otherwise it passes
 * the bare address. The new proxy is stored in the public service field as well as returned.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;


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

        /// <summary>
        /// args must not be null, since args.Length is read first. Arguments beyond the third are
        /// ignored.
        /// </summary>
        protected void Initialize(string[] args)
        {
            // Fewer than three arguments falls back to the built-in server, port and organization.
            if (args.Length < 3)
            {
                organization = "AdventureWorksCycles";
                crmServerName = "nyc-dc1";
                crmServerPort = "81";
            }
            else
            {
                organization = args[2];
                crmServerName = args[0];
                crmServerPort = args[1];
            }

            uriString = string.Format("http://{0}:{1}/{2}/XRMServices/2011/Organization.svc", crmServerName, crmServerPort, organization);
        }

        /// <summary>
        /// Each call builds a fresh proxy and overwrites service. No user name or password is set
        /// on the credentials here.
        /// </summary>
        public IOrganizationService GetOrganization()
        {
            Uri baseAddress = new Uri(uriString);
            ClientCredentials passwordCredentials = new ClientCredentials();

            // The Mono.Runtime type exists only under Mono, so the lookup returns non-null only
            // there.
            if (Type.GetType("Mono.Runtime") != null)
            {
                service = new OrganizationServiceProxy(MonoOrganizationConfiguration(baseAddress), passwordCredentials);
                return service;
            }
            service = new OrganizationServiceProxy(baseAddress, null, passwordCredentials, null);
            return service;
        }

        /// <summary>
        /// Under Mono the constructor above always throws NotImplementedException while importing
        /// the service's WSDL (Mono lacks MetadataImporter.KnownContracts). So the endpoint is
        /// described here instead, SOAP 1.2 with WS-Addressing over HTTP and no security, inside
        /// the SDK's own organization configuration, the only kind EnableProxyTypes accepts.
        /// </summary>
        private static IServiceConfiguration<IOrganizationService> MonoOrganizationConfiguration(Uri baseAddress)
        {
            Binding binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8), new HttpTransportBindingElement());
            ServiceEndpoint endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(IOrganizationService)), binding, new EndpointAddress(baseAddress));
            // Mono's ChannelFactory adds no credentials behaviour, and the SDK needs one.
            endpoint.Behaviors.Add(new ClientCredentials());
            // The endpoint is keyed by its own name.
            ServiceEndpointDictionary endpoints = new ServiceEndpointDictionary();
            endpoints.Add(endpoint.Name, endpoint);

            // The configuration types are created through reflection with nonPublic set to true.
            // If the SDK lacks any named type, property or field, the lookup returns null and the
            // following call throws NullReferenceException.
            Assembly sdk = typeof(OrganizationServiceProxy).Assembly;
            BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            object serviceConfiguration = Activator.CreateInstance(sdk.GetType("Microsoft.Xrm.Sdk.Client.ServiceConfiguration`1").MakeGenericType(typeof(IOrganizationService)), true);
            Type type = serviceConfiguration.GetType();
            // The base address serves both as the service URI and as the primary endpoint. The
            // single endpoint is both the only entry and the current one.
            type.GetProperty("ServiceUri", members).SetValue(serviceConfiguration, baseAddress);
            type.GetProperty("ServiceEndpoints", members).SetValue(serviceConfiguration, endpoints);
            type.GetProperty("CurrentServiceEndpoint", members).SetValue(serviceConfiguration, endpoint);
            type.GetProperty("PrimaryEndpoint", members).SetValue(serviceConfiguration, baseAddress);

            object organizationConfiguration = Activator.CreateInstance(sdk.GetType("Microsoft.Xrm.Sdk.Client.OrganizationServiceConfiguration"), true);
            // The organization configuration keeps the generic configuration in its private
            // service field, so the cast below returns an object whose settings come from the
            // values set above.
            organizationConfiguration.GetType().GetField("service", members).SetValue(organizationConfiguration, serviceConfiguration);
            return (IServiceConfiguration<IOrganizationService>)organizationConfiguration;
        }
    }
}
