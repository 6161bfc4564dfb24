namespace CrmSdkConsoleApplication
{
    using Microsoft.Xrm.Sdk.Client;
    using CalveZa;

    /// <summary>
    /// Hands ApplicationMain the organization proxy. The server, port and organization come from
    /// the command line through CalveZa.OrganizationUtils.
    /// </summary>
    public class ServerConnection
    {
        public class Configuration : OrganizationUtils
        {
            public Configuration(string[] args) : base(args) { }
        }//Configuration class

        public static OrganizationServiceProxy GetOrganizationProxy(Configuration serverConfig)
        {
            return (OrganizationServiceProxy)serverConfig.GetOrganization();
        }//GetOrganizationProxy()
    }//ServerConnection class
}
