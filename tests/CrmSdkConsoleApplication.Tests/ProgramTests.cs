/*
 * Runs ApplicationMain end to end against an in-process OrganizationService and checks both what
 * it prints and what the service ends up holding. Each test instance starts the service on a free
 * loopback port and makes a fresh temporary folder the working directory; Dispose undoes all of
 * that and restores the console. Run writes both CSV files under the fixed headers, points
 * Console.Out at a StringWriter and Console.In at the canned answer, and then starts the program.
 * Tests read server.Entities directly, keyed by lowercase logical name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using CalveZa;
using CrmSdkConsoleApplication;
using Microsoft.Xrm.Sdk.Client;
using OrganizationServiceStub;
using Xunit;

// The program's jobs share the console and the working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CrmSdkConsoleApplication.Tests
{
    /// <summary>
    /// Runs the program against the stand-in organization service, in a temporary working folder
    /// holding m_entities.csv and the attribute file its rows name.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Entity writes its fields in this order. AttributeFile names the file the row's
        /// attributes are read from, which is attributes.csv in every test here.
        /// </summary>
        const string ENTITY_HEADER = "SchemaName,DisplayName_EN,DisplayCollectionName_EN,Description_EN,DisplayName_TH,DisplayCollectionName_TH,OwnershipType,IsActivity,P_SchemaName,P_RequiredLevel,P_MaxLength,P_Format,P_DisplayName_EN,P_Description_EN,P_DisplayName_TH,AttributeFile";
        /// <summary>
        /// Attribute rows are written by position against these 16 columns, with empty fields where
        /// a setting does not apply; new_Phone, for example, sets MaxLength 20 and StringFormat
        /// Phone, then leaves seven fields empty before IMEMode.
        /// </summary>
        const string ATTRIBUTE_HEADER = "SchemaName,AttributeType,RequiredLevel,DisplayName_EN,DisplayName_TH,Description_EN,MaxLength,StringFormat,MemoFormat,DateTimeFormat,Precision,MinimumValue,MaximumValue,Boolean00,Boolean01,IMEMode";
        const int THAI = 1054;

        readonly OrganizationService server;
        readonly string[] args;
        /// <summary>
        /// A random name under the temp path gives each test instance its own folder, since xUnit
        /// creates a new instance for every test.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// These are kept so that Dispose can put back what Run and the constructor change.
        /// </summary>
        readonly string startFolder = Environment.CurrentDirectory;
        readonly TextWriter startOut = Console.Out;
        readonly TextReader startIn = Console.In;

        public ProgramTests()
        {
            // The arguments are server, port and organization. The same port is given to the local
            // OrganizationService, so the program reaches it.
            args = new[] { "127.0.0.1", FreePort().ToString(), "TestOrg" };
            server = new OrganizationService(Convert.ToInt32(args[1]));
            server.Start();
            Directory.CreateDirectory(folder);
            // Run writes the CSV files by relative path, so they land in this temporary folder.
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            server.Stop();
            Console.SetOut(startOut);
            Console.SetIn(startIn);
            // The working directory is moved back first, so the process is no longer inside the
            // folder when it is deleted along with its files.
            Environment.CurrentDirectory = startFolder;
            Directory.Delete(folder, true);
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped at once so
            // that port is free to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Entity(string schemaName, string ownership = "User", string isActivity = "No", string primaryRequiredLevel = "Required")
        {
            // Only the schema name, ownership, activity flag and primary required level vary. The
            // Thai labels let tests check language 1054 apart from 1033.
            return string.Join(",", schemaName, "Project", "Projects", "A project", "โครงการ", "โครงการทั้งหมด", ownership, isActivity,
                "new_Name", primaryRequiredLevel, "100", "Text", "Name", "The name", "ชื่อ", "attributes.csv");
        }

        /// <summary>Writes the files, answers the delete question and returns what was printed.</summary>
        string Run(string answer, string[] entityRows, string[] attributeRows, string[] arguments = null, Action<string[]> start = null)
        {
            File.WriteAllLines("m_entities.csv", new[] { ENTITY_HEADER }.Concat(entityRows));
            File.WriteAllLines("attributes.csv", new[] { ATTRIBUTE_HEADER }.Concat(attributeRows));
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // The answer plus a newline is the program's only input, and it is taken as the reply
            // to the delete question.
            Console.SetIn(new StringReader(answer + "\n"));
            arguments = arguments ?? args;
            // Without start, the program runs through ApplicationMain.Run with a Configuration
            // built from the same arguments. A start such as ApplicationMain.Main gets only the
            // arguments.
            if (start == null)
                new ApplicationMain().Run(new ServerConnection.Configuration(arguments), arguments);
            else
                start(arguments);
            // Only the output is restored here; Console.In stays on the used-up reader until
            // Dispose.
            Console.SetOut(startOut);
            return output.ToString();
        }

        [Fact]
        public void StartConnectsToTheServerTheThreeArgumentsName()
        {
            string output = Run("n", new[] { Entity("new_Project") }, new string[0], start: ApplicationMain.Main);

            Assert.Contains("...Connecting to your CRM Organization, please wait...", output);
            Assert.Contains("...Your session is successfully connected to your CRM Organization...", output);
            Assert.True(server.Entities.ContainsKey("new_project"));
        }

        [Fact]
        public void CreatesEachListedEntityWithItsLabelsAndPrimaryAttribute()
        {
            string output = Run("n", new[] { Entity("new_Project"), Entity("new_Task") }, new string[0]);

            Assert.Contains("The new entity 'new_Project' has been created.", output);
            Assert.Contains("The new entity 'new_Task' has been created.", output);
            StoredEntity entity = server.Entities["new_project"];
            Assert.Equal("Project", entity.Label("DisplayName", 1033));
            Assert.Equal("โครงการ", entity.Label("DisplayName", THAI));
            Assert.Equal("โครงการทั้งหมด", entity.Label("DisplayCollectionName", THAI));
            Assert.Equal("A project", entity.Label("Description", 1033));
            Assert.Equal("new_Name", entity.PrimaryAttribute.SchemaName);
            Assert.Equal("100", entity.PrimaryAttribute.Field("MaxLength"));
            Assert.Equal("ชื่อ", entity.PrimaryAttribute.Label("DisplayName", THAI));
        }

        [Fact]
        public void CreateEntityMapsOwnershipActivityAndPrimaryRequiredLevel()
        {
            // The entity path maps loosely, unlike the strict converters in LibraryTests: "user"
            // gives UserOwned and "Team" gives OrganizationOwned; "y" and "TRUE" count as
            // activities, while "No" and "" do not; "required" gives ApplicationRequired, and
            // "anything" falls back to None.
            Run("n", new[] {
                Entity("new_A", "user", "y", "required"), Entity("new_B", "Team", "No", "recommended"),
                Entity("new_C", "Organization", "TRUE", "none"), Entity("new_D", "User", "", "anything") }, new string[0]);

            StoredEntity[] entities = new[] { "new_a", "new_b", "new_c", "new_d" }.Select(e => server.Entities[e]).ToArray();
            Assert.Equal(new[] { "UserOwned", "OrganizationOwned", "OrganizationOwned", "UserOwned" }, entities.Select(e => e.Field("OwnershipType")));
            Assert.Equal(new[] { "true", "false", "true", "false" }, entities.Select(e => e.Field("IsActivity")));
            Assert.Equal(new[] { "ApplicationRequired", "Recommended", "None", "None" },
                entities.Select(e => e.PrimaryAttribute.Field("RequiredLevel")));
        }

        [Fact]
        public void CreatesEachAttributeFromTheFileTheEntityRowNames()
        {
            Run("n", new[] { Entity("new_Project") }, new[] {
                "new_Phone,SingleLineText,Recommended,Phone,โทรศัพท์,Contact number,20,Phone,,,,,,,,Auto",
                "new_Closed,TwoOptions,None,Closed,ปิด,Is it closed,,,,,,,,No,Yes,Auto",
                "new_Members,WholeNumber,None,Members,สมาชิก,Head count,,,,,,0,500,,,Auto",
                "new_Progress,DecimalNumber,None,Progress,คืบหน้า,Percent,,,,,2,0,100,,,Auto",
                "new_Budget,Currency,None,Budget,งบ,Budget,,,,,2,0,1000000,,,Auto",
                "new_Notes,MultipleLineText,None,Notes,บันทึก,Notes,2000,,TextArea,,,,,,,Auto",
                "new_Start,DateAndTime,Required,Start,เริ่ม,Start date,,,,DateOnly,,,,,,Auto" });

            var attributes = server.Entities["new_project"].Attributes;
            // Each AttributeType lands as its metadata type, e.g. TwoOptions as Boolean,
            // WholeNumber as Integer, Currency as Money and MultipleLineText as Memo.
            Assert.Equal(new[] { "StringAttributeMetadata", "BooleanAttributeMetadata", "IntegerAttributeMetadata", "DecimalAttributeMetadata",
                "MoneyAttributeMetadata", "MemoAttributeMetadata", "DateTimeAttributeMetadata" },
                new[] { "new_phone", "new_closed", "new_members", "new_progress", "new_budget", "new_notes", "new_start" }.Select(a => attributes[a].Type));
            Assert.Equal("Phone", attributes["new_phone"].Field("Format"));
            Assert.Equal("Recommended", attributes["new_phone"].Field("RequiredLevel"));
            // Boolean01 ("Yes") ends up as the last Label under the true option.
            Assert.Equal("Yes", attributes["new_closed"].Metadata.Descendants(OrganizationService.Md + "TrueOption").Single()
                .Descendants(OrganizationService.Contracts + "Label").Last().Value);
            Assert.Equal("500", attributes["new_members"].Field("MaxValue"));
            Assert.Equal("DateOnly", attributes["new_start"].Field("Format"));
        }

        [Fact]
        public void UnsupportedTypesAndBadSettingsFailOnlyTheirOwnRow()
        {
            // Five rows are given, but only new_Code is created. The lowercase "required" fails
            // here just as the converter does in LibraryTests.
            string output = Run("n", new[] { Entity("new_Project") }, new[] {
                "new_Ratio,FloatingPoint,None,Ratio,อัตรา,Ratio,,,,,,,,,,Auto",
                "new_Choice,OptionSet,None,Choice,ตัวเลือก,Choice,,,,,,,,,,Auto",
                "new_Owner,Lookup,None,Owner,เจ้าของ,Owner,,,,,,,,,,Auto",
                "new_Bad,SingleLineText,required,Bad,ไม่ดี,Bad level,20,Text,,,,,,,,Auto",
                "new_Code,SingleLineText,None,Code,รหัส,Code,20,Text,,,,,,,,Auto" });

            Assert.Contains("!! ERROR !! Message: \"Floating point attribute is not supported for now\"", output);
            Assert.Contains("!! ERROR !! Message: \"NULL string or unsupported type is returned from GetStringValue() under MapAttribute()\"", output);
            Assert.Contains("An AttributeRequiredLevel is expected but required is set", output);
            Assert.Equal(3, output.Split('\n').Count(line => line.StartsWith("!! ERROR !!")));
            // new_name is the primary attribute stored with the entity. A failed row does not stop
            // the rows after it.
            Assert.Equal(new[] { "new_code", "new_name" }, server.Entities["new_project"].Attributes.Keys.OrderBy(k => k));
        }

        [Fact]
        public void DeletesTheListedEntitiesOnlyWhenTheAnswerStartsWithY()
        {
            string kept = Run("no", new[] { Entity("new_Project") }, new string[0]);
            Assert.Contains("!! BYE !!", kept);
            Assert.True(server.Entities.ContainsKey("new_project"));

            // The second run's entity is refused as a duplicate; the run goes on to the question.
            string deleted = Run("Yes", new[] { Entity("new_Project") }, new string[0]);
            // The service's refusal message reaches the program's output after "[ERROR]: ".
            Assert.Contains("[ERROR]: An entity with the specified name already exists. Specify a unique name: new_Project", deleted);
            Assert.Contains("new_project is deleted", deleted);
            // Both runs share one server, so the entity from the first run is the one removed.
            Assert.Empty(server.Entities);
        }

        [Fact]
        public void AServerThatDoesNotAnswerEndsInTheErrorBlock()
        {
            // A fresh free port with nothing listening, so every call from the program fails,
            // while the fixture's service keeps running on its own port.
            string output = Run("y", new[] { Entity("new_Project") }, new string[0], new[] { "127.0.0.1", FreePort().ToString(), "TestOrg" });

            // If the question was never printed, IndexOf gives -1 and Substring throws, which
            // fails the test.
            string afterQuestion = output.Substring(output.IndexOf("Do you want these custom entities deleted?"));
            Assert.Contains("[ERROR]: ", afterQuestion);
            Assert.DoesNotContain("is deleted", afterQuestion);
        }

        [Fact]
        public void CreateAGlobalOptionsetBindsThePicklistToTheNamedSet()
        {
            Run("n", new[] { Entity("new_Project") }, new string[0]);
            // Run first creates new_project; the proxy is then built straight from the fixture's
            // arguments, outside the program.
            OrganizationServiceProxy proxy = ServerConnection.GetOrganizationProxy(new ServerConnection.Configuration(args));

            PrinoniaEntityUtils.CreateAGlobalOptionset(proxy, "new_project", "new_Status", "None", "Status", "สถานะ", "Status", "new_projectstatus");

            StoredAttribute status = server.Entities["new_project"].Attributes["new_status"];
            Assert.Equal("PicklistAttributeMetadata", status.Type);
            XElement optionSet = status.Metadata.Element(OrganizationService.Md + "OptionSet");
            // The service stores the metadata exactly as sent, so these checks read what
            // CreateAGlobalOptionset put in the request.
            Assert.Equal("new_projectstatus", (string)optionSet.Element(OrganizationService.Md + "Name"));
            Assert.Equal("true", (string)optionSet.Element(OrganizationService.Md + "IsGlobal"));
        }
    }//ProgramTests class
}
