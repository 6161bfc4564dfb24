/*
 * Entry point of a console tool: it builds a connection configuration from the command-line
 * arguments, obtains an organization service proxy, prints a greeting banner and then hands the
 * proxy to PrinoniaCreateEntitiesFromFiles to create, and optionally delete, the entities listed
 * in m_entities.csv. Any exception inside Run, including one rethrown from the CSV step, ends in
 * Run's catch and is printed as a single error line instead of ending the process with a crash.
 */
namespace CrmSdkConsoleApplication
{
    using System;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Client;
    using Microsoft.Xrm.Sdk.Messages;
    using Microsoft.Crm.Sdk.Messages;
    using Microsoft.Xrm.Sdk.Metadata;
    
    public class ApplicationMain
    {
        protected const string CONNECTING_PLEASEWAIT = "\n\n...Connecting to your CRM Organization, please wait...\n";
        protected const string SUCCESSFUL_CONNECTION = "\n...Your session is successfully connected to your CRM Organization...\n";

        /// <summary>
        /// Assigned by the using statement in Run, which disposes it when that block ends; it is
        /// protected so derived classes can use the same connection.
        /// </summary>
        protected OrganizationServiceProxy serviceProxy;

        public static void Main(string[] args)
        {
            ServerConnection.Configuration config = new ServerConnection.Configuration(args);
            new ApplicationMain().Run(config, args);
        }//Main()

        public void Run(ServerConnection.Configuration serverConfig, string[] args)
        {
            try
            {
                Console.WriteLine(CONNECTING_PLEASEWAIT);
                //
                // Connect to your CRM Organization
                //
                using (serviceProxy = ServerConnection.GetOrganizationProxy(serverConfig))
                {
                    // ok, now it is connected
                    Console.WriteLine(SUCCESSFUL_CONNECTION);

                    Console.WriteLine();
                    Console.WriteLine("*******************************************************************************");
                    Console.WriteLine("Hello World!!!");
                    Console.WriteLine();
                    Console.WriteLine("If you see this message, it means that the CRM connection is working");
                    Console.WriteLine("You may refer to 'serviceProxy' as your OrganizationProxy instance in your code");
                    Console.WriteLine();
                    Console.WriteLine("Note: your part of code shall be under 'using (serviceProxy = ServerConnection.GetOrganizationProxy(serverConfig)) {}' scope");
                    Console.WriteLine("*******************************************************************************");
                    Console.WriteLine();
                    Console.WriteLine("-- press any key to continue --");

                    //
                    // create entity
                    //
                    PrinoniaCreateEntitiesFromFiles createEntitiesFromFiles = new PrinoniaCreateEntitiesFromFiles();
                    // Passing true makes the tool ask on the console before deleting the entities
                    // it just created; with false they would be deleted without asking.
                    createEntitiesFromFiles.CreateEntityFromCSVFile(serviceProxy, true, "m_entities.csv");
                }//using (serviceProxy) {}
            }
            catch (Exception ex)
            {
                Console.WriteLine("\n");
                Console.WriteLine("*******************************************************************************");
                // Only the message is shown, so the exception type and stack trace are dropped,
                // and Run returns normally, so Main ends without an error code.
                Console.WriteLine("[ERROR]: {0}", ex.Message);
                Console.WriteLine("*******************************************************************************");
            }
        }//Run()
    }//ApplicationMain class
}
