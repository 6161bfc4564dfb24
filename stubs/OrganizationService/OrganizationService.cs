// Stand-in for the CRM organization service (Organization.svc), for running this project where no
// CRM server is. It is not the product: it holds one organization's entity metadata in memory and
// answers the SOAP 1.2 Execute messages the SDK's proxy sends for CreateEntity, CreateAttribute and
// DeleteEntity, refusing what a server would (a duplicate name, a missing entity, a system-required
// level on a custom attribute); anything else is refused with an OrganizationServiceFault.
// Start: mono OrganizationService.exe PORT (listens on 127.0.0.1:PORT for any organization name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OrganizationServiceStub
{
    /// <summary>
    /// One attribute as the service received it; Metadata is the attribute's metadata element.
    /// </summary>
    public class StoredAttribute
    {
        public Guid Id = Guid.NewGuid();
        public string SchemaName;
        public string Type;
        public XElement Metadata;

        public StoredAttribute(XElement metadata)
        {
            Metadata = metadata;
            SchemaName = Field("SchemaName");
            Type = ((string)metadata.Attribute(OrganizationService.Xsi + "type")).Split(':').Last();
        }

        /// <summary>A field of the metadata by name, e.g. "MaxLength", or "RequiredLevel" (its Value).</summary>
        public string Field(string name)
        {
            XElement field = Metadata.Element(OrganizationService.Md + name);
            XElement value = field == null ? null : field.Element(OrganizationService.Contracts + "Value");
            return (string)(value ?? field);
        }

        /// <summary>The text of a label field (DisplayName, Description, ...) in one language.</summary>
        public string Label(string name, int languageCode)
        {
            return Metadata.Elements(OrganizationService.Md + name).Descendants(OrganizationService.Contracts + "LocalizedLabel")
                .Where(l => (int)l.Element(OrganizationService.Contracts + "LanguageCode") == languageCode)
                .Select(l => (string)l.Element(OrganizationService.Contracts + "Label")).FirstOrDefault();
        }
    }//StoredAttribute class

    /// <summary>
    /// One entity, held by its logical name; its attributes are held by lowercase schema name,
    /// the primary name attribute among them.
    /// </summary>
    public class StoredEntity : StoredAttribute
    {
        public StoredAttribute PrimaryAttribute;
        public Dictionary<string, StoredAttribute> Attributes = new Dictionary<string, StoredAttribute>();

        public StoredEntity(XElement metadata, StoredAttribute primaryAttribute) : base(metadata)
        {
            PrimaryAttribute = primaryAttribute;
            // Only the primary attribute is stored with a new entity here, while the real service
            // also creates system attributes (ownership, state, audit fields) for every custom
            // entity. Attributes therefore holds just the primary attribute and those created
            // later.
            Attributes[primaryAttribute.SchemaName.ToLower()] = primaryAttribute;
        }
    }//StoredEntity class

    public class OrganizationService
    {
        public static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        public static readonly XNamespace Addressing = "http://www.w3.org/2005/08/addressing";
        public static readonly XNamespace Services = "http://schemas.microsoft.com/xrm/2011/Contracts/Services";
        public static readonly XNamespace Contracts = "http://schemas.microsoft.com/xrm/2011/Contracts";
        public static readonly XNamespace Md = "http://schemas.microsoft.com/xrm/2011/Metadata";
        public static readonly XNamespace Generic = "http://schemas.datacontract.org/2004/07/System.Collections.Generic";
        public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        const string ACTION = "http://schemas.microsoft.com/xrm/2011/Contracts/Services/IOrganizationService/";
        const int ENGLISH = 1033, THAI = 1054;

        /// <summary>The organization's entities by logical name (the schema name in lowercase).</summary>
        public Dictionary<string, StoredEntity> Entities = new Dictionary<string, StoredEntity>();
        HttpListener listener = new HttpListener();

        public OrganizationService(int port)
        {
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public static void Main(string[] args)
        {
            int port = Convert.ToInt32(args[0]);
            new OrganizationService(port).Start();
            Console.WriteLine("Stand-in organization service on http://127.0.0.1:{0}/ORGANIZATION/XRMServices/2011/Organization.svc", port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() => {
                try {
                    while (true)
                        Answer(listener.GetContext());
                } catch (Exception) { } // the listener was stopped
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Answer(HttpListenerContext context)
        {
            string reply;
            XDocument envelope = null;
            try {
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                if (context.Request.HttpMethod != "POST" || path.Length != 4 || string.Join("/", path.Skip(1)) != "XRMServices/2011/Organization.svc")
                    throw new Refusal(-2147220970, "No organization service at " + context.Request.Url.AbsolutePath);
                // No authentication is asked for and the SOAP Action header is not checked, so
                // every POST is handled as Execute. The real service authenticates the caller and
                // dispatches on the action.
                envelope = XDocument.Load(context.Request.InputStream);
                reply = Envelope(envelope, "ExecuteResponse",
                    "<ExecuteResponse xmlns=\"" + Services + "\">" + Execute(envelope.Descendants(Services + "request").Single()) + "</ExecuteResponse>");
                context.Response.StatusCode = 200;
            } catch (Exception ex) {
                int errorCode = ex is Refusal ? ((Refusal)ex).ErrorCode : -2147220970;
                reply = Envelope(envelope, "ExecuteOrganizationServiceFaultFault", Fault(errorCode, ex.Message));
                context.Response.StatusCode = 500;
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>Carries out one request and gives its ExecuteResult element.</summary>
        string Execute(XElement request)
        {
            string requestName = (string)request.Element(Contracts + "RequestName");
            Dictionary<string, XElement> parameters = request.Element(Contracts + "Parameters").Elements()
                .ToDictionary(p => (string)p.Element(Generic + "key"), p => p.Element(Generic + "value"));
            if (requestName == "CreateEntity") {
                StoredEntity entity = new StoredEntity(parameters["Entity"], Custom(parameters["PrimaryAttribute"]));
                // No customization prefix is required on the schema name here, while the real
                // service refuses custom names that lack a publisher prefix.
                string logicalName = entity.SchemaName.ToLower();
                if (Entities.ContainsKey(logicalName))
                    throw new Refusal(-2147192813, "An entity with the specified name already exists. Specify a unique name: " + entity.SchemaName);
                Entities[logicalName] = entity;
                Console.WriteLine("Entity created: {0} '{1}' / '{2}' ({3} / {4}), {5}, activity {6}, primary attribute {7} '{8}' / '{9}' max length {10} {11}",
                    logicalName, entity.Label("DisplayName", ENGLISH), entity.Label("DisplayName", THAI),
                    entity.Label("DisplayCollectionName", ENGLISH), entity.Label("DisplayCollectionName", THAI),
                    entity.Field("OwnershipType"), entity.Field("IsActivity"), entity.PrimaryAttribute.SchemaName,
                    entity.PrimaryAttribute.Label("DisplayName", ENGLISH), entity.PrimaryAttribute.Label("DisplayName", THAI),
                    entity.PrimaryAttribute.Field("MaxLength"), entity.PrimaryAttribute.Field("RequiredLevel"));
                return Result(requestName, Id("EntityId", entity.Id) + Id("AttributeId", entity.PrimaryAttribute.Id));
            } else if (requestName == "CreateAttribute") {
                string entityName = (string)parameters["EntityName"];
                StoredAttribute attribute = Custom(parameters["Attribute"]);
                if (!Entities.ContainsKey(entityName))
                    throw new Refusal(-2147220969, "Could not find an entity with the logical name " + entityName);
                if (Entities[entityName].Attributes.ContainsKey(attribute.SchemaName.ToLower()))
                    throw new Refusal(-2147192813, string.Format("An attribute with the specified name {0} already exists on {1}", attribute.SchemaName, entityName));
                Entities[entityName].Attributes[attribute.SchemaName.ToLower()] = attribute;
                Console.WriteLine("Attribute created: {0}.{1} ({2})", entityName, attribute.SchemaName, attribute.Type);
                return Result(requestName, Id("AttributeId", attribute.Id));
            } else if (requestName == "DeleteEntity") {
                string logicalName = (string)parameters["LogicalName"];
                if (!Entities.Remove(logicalName))
                    throw new Refusal(-2147220969, "Could not find an entity with the logical name " + logicalName);
                Console.WriteLine("Entity deleted: {0}", logicalName);
                return Result(requestName, "");
            }
            throw new Refusal(-2147220970, "The request " + requestName + " is not supported by this organization service");
        }

        /// <summary>An attribute a request creates; the system-required level is kept for system attributes.</summary>
        static StoredAttribute Custom(XElement metadata)
        {
            StoredAttribute attribute = new StoredAttribute(metadata);
            if (attribute.Field("RequiredLevel") == "SystemRequired")
                throw new Refusal(-2147220970, "The required level SystemRequired cannot be set on the custom attribute " + attribute.SchemaName);
            return attribute;
        }

        static string Result(string responseName, string results)
        {
            return string.Format("<ExecuteResult xmlns:a=\"{0}\" xmlns:i=\"{1}\" i:type=\"a:{2}Response\"><a:ResponseName>{2}</a:ResponseName>"
                + "<a:Results xmlns:b=\"{3}\">{4}</a:Results></ExecuteResult>", Contracts, Xsi, responseName, Generic, results);
        }

        static string Id(string key, Guid id)
        {
            return string.Format("<a:KeyValuePairOfstringanyType><b:key>{0}</b:key><b:value i:type=\"c:guid\" "
                + "xmlns:c=\"http://schemas.microsoft.com/2003/10/Serialization/\">{1}</b:value></a:KeyValuePairOfstringanyType>", key, id);
        }

        static string Fault(int errorCode, string message)
        {
            XElement fault = new XElement(Soap + "Fault",
                new XElement(Soap + "Code", new XElement(Soap + "Value", "s:Sender")),
                new XElement(Soap + "Reason", new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en-US"), message)),
                new XElement(Soap + "Detail", new XElement(Contracts + "OrganizationServiceFault",
                    new XElement(Contracts + "ErrorCode", errorCode),
                    new XElement(Contracts + "ErrorDetails"),
                    new XElement(Contracts + "Message", message),
                    new XElement(Contracts + "Timestamp", DateTime.UtcNow.ToString("o")),
                    new XElement(Contracts + "InnerFault", new XAttribute(Xsi + "nil", true)),
                    new XElement(Contracts + "TraceText", new XAttribute(Xsi + "nil", true)))));
            return fault.ToString(SaveOptions.DisableFormatting);
        }

        static string Envelope(XDocument request, string action, string body)
        {
            string messageId = request == null ? null : (string)request.Descendants(Addressing + "MessageID").FirstOrDefault();
            return string.Format("<s:Envelope xmlns:s=\"{0}\" xmlns:a=\"{1}\"><s:Header><a:Action s:mustUnderstand=\"1\">{2}{3}</a:Action>"
                + "<a:RelatesTo>{4}</a:RelatesTo></s:Header><s:Body>{5}</s:Body></s:Envelope>",
                Soap, Addressing, ACTION, action, WebUtility.HtmlEncode(messageId), body);
        }

        class Refusal : Exception
        {
            public int ErrorCode;
            public Refusal(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        }
    }//OrganizationService class
}
