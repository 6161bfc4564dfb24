/*
 * Creates and deletes Dynamics CRM entities and custom attributes through an
 * OrganizationServiceProxy, taking every setting as a string. The To* helpers turn those strings
 * into SDK enums, numbers and localized labels. Each Create method builds one metadata object with
 * an English and a Thai display name, wraps it in a CreateEntityRequest or CreateAttributeRequest,
 * and sends it with a single Execute call. All conversions run while the metadata is being built,
 * so a bad value throws before anything is sent. Attributes name their owning entity through
 * EntityName, so a new entity must be created with CreateEntity before its attributes are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;

namespace CalveZa {
    public static class PrinoniaEntityUtils {
        // Constants
        public const int THAI_LANGUAGE_CODE = 1054;
        /// <summary>
        /// Together with the Thai code above, these are the Windows locale IDs stamped on every
        /// LocalizedLabel: 1054 is Thai and 1033 is English (United States). Descriptions and
        /// Boolean option labels use only the English code.
        /// </summary>
        public const int ENGLISH_LANGUAGE_CODE = 1033;
        // List
        public const string LIST_REQUIREDLEVEL_NONE = "None";
        /// <summary>
        /// These names, with LIST_REQUIREDLEVEL_NONE, are the exact case-sensitive spellings that
        /// ToAttributeRequiredLevelManagedProperty accepts; "Required" maps to ApplicationRequired,
        /// not to an SDK member of the same name.
        /// </summary>
        public const string LIST_REQUIREDLEVEL_RECOMMENDED = "Recommended";
        public const string LIST_REQUIREDLEVEL_REQUIRED = "Required";
        public const string LIST_REQUIREDLEVEL_SYSTEMREQUIRED = "SystemRequired";
        /// <summary>
        /// The five format names read by ToStringFormat, which serves both single-line text and
        /// memo fields; "URL" is upper case here although the SDK member is StringFormat.Url.
        /// </summary>
        public const string LIST_STRINGFORMAT_EMAIL = "Email";
        public const string LIST_STRINGFORMAT_PHONE = "Phone";
        public const string LIST_STRINGFORMAT_TEXT = "Text";
        public const string LIST_STRINGFORMAT_TEXTAREA = "TextArea";
        public const string LIST_STRINGFORMAT_URL = "URL";
        /// <summary>
        /// Only these two spellings pass ToDateTimeFormat, so "Date Only" or "dateonly" throws.
        /// </summary>
        public const string LIST_DATETIMEFORMAT_DATEANDTIME = "DateAndTime";
        public const string LIST_DATETIMEFORMAT_DATEONLY = "DateOnly";
        /// <summary>
        /// IME mode names read by ToImeMode for the date, money and memo fields.
        /// </summary>
        public const string LIST_IMEMODE_ACTIVE = "Active";
        public const string LIST_IMEMODE_AUTO = "Auto";
        public const string LIST_IMEMODE_DISABLED = "Disabled";
        public const string LIST_IMEMODE_INACTIVE = "Inactive";
        public const string LIST_ATTRIBUTETYPE_UNKNOWN = "Unknown";
        public const string LIST_ATTRIBUTETYPE_SINGLELINETEXT = "SingleLineText";
        public const string LIST_ATTRIBUTETYPE_OPTIONSET = "OptionSet";
        public const string LIST_ATTRIBUTETYPE_TWOOPTIONS = "TwoOptions";
        public const string LIST_ATTRIBUTETYPE_WHOLENUMBER = "WholeNumber";
        public const string LIST_ATTRIBUTETYPE_FLOATINGPOINT = "FloatingPoint";
        public const string LIST_ATTRIBUTETYPE_DECIMALNUMBER = "DecimalNumber";
        public const string LIST_ATTRIBUTETYPE_CURRENCY = "Currency";
        public const string LIST_ATTRIBUTETYPE_MULTIPLELINETEXT = "MultipleLineText";
        public const string LIST_ATTRIBUTETYPE_DATEANDTIME = "DateAndTime";
        public const string LIST_ATTRIBUTETYPE_LOOKUP = "Lookup";
        // Types Transformation
        public static AttributeRequiredLevel ToAttributeRequiredLevelManagedProperty(string input) {
            // The comparisons are ordinal and case-sensitive, so "required" or "Required " with a
            // trailing space falls through to the throw; a null input also fails every test and
            // throws.
            if(input == LIST_REQUIREDLEVEL_NONE) {
                return AttributeRequiredLevel.None;
            } else if(input == LIST_REQUIREDLEVEL_RECOMMENDED) {
                return AttributeRequiredLevel.Recommended;
            } else if(input == LIST_REQUIREDLEVEL_REQUIRED) {
                return AttributeRequiredLevel.ApplicationRequired;
            } else if(input == LIST_REQUIREDLEVEL_SYSTEMREQUIRED) {
                return AttributeRequiredLevel.SystemRequired;
            }
            // The message embeds the rejected input so the bad value is visible, and callers get a
            // plain Exception rather than an SDK-specific type.
            throw new Exception(string.Format("[ERROR], ToAttributeRequiredLevelManagedProperty(): An AttributeRequiredLevel is expected but {0} is set", input));
        }
        /// <summary>
        /// Convert.ToInt32 parses with the current culture. A null string gives 0, non-numeric text
        /// throws FormatException and values beyond Int32 throw OverflowException; "12.5" is
        /// rejected with FormatException, not rounded.
        /// </summary>
        public static int ToInt(string input) {
            return Convert.ToInt32(input);
        }
        /// <summary>
        /// Parsing follows the current culture's decimal and group separators, so the same text can
        /// yield different numbers on machines with different regional settings; a null string
        /// gives 0.
        /// </summary>
        public static double ToDouble(string input) {
            return Convert.ToDouble(input);
        }
        public static decimal ToDecimal(string input) {
            return Convert.ToDecimal(input);
        }
        public static StringFormat ToStringFormat(string input) {
            // Email, Phone, Text, TextArea and URL are matched exactly; any other value throws.
            if(input == LIST_STRINGFORMAT_EMAIL) {
                return StringFormat.Email;
            } else if(input == LIST_STRINGFORMAT_PHONE) {
                return StringFormat.Phone;
            } else if(input == LIST_STRINGFORMAT_TEXT) {
                return StringFormat.Text;
            } else if(input == LIST_STRINGFORMAT_TEXTAREA) {
                return StringFormat.TextArea;
            } else if(input == LIST_STRINGFORMAT_URL) {
                return StringFormat.Url;
            }
            throw new Exception(string.Format("[ERROR], ToStringFormat(): A StringFormat is expected but {0} is set", input));
        }
        /// <summary>
        /// Only DateAndTime and DateOnly are recognised; any other text, including a differently
        /// cased form of either, throws.
        /// </summary>
        public static DateTimeFormat ToDateTimeFormat(string input) {
            if(input == LIST_DATETIMEFORMAT_DATEANDTIME) {
                return DateTimeFormat.DateAndTime;
            } else if(input == LIST_DATETIMEFORMAT_DATEONLY) {
                return DateTimeFormat.DateOnly;
            }
            throw new Exception(string.Format("[ERROR], ToDateTimeFormat(): A DateTimeFormat is expected but {0} is set", input));
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Date, money and memo fields all pass their imeMode
        /// through here, so an unknown name stops each of them before its request is built.
        /// </summary>
        public static ImeMode ToImeMode(string input) {
            if(input == LIST_IMEMODE_ACTIVE) {
                return ImeMode.Active;
            } else if(input == LIST_IMEMODE_AUTO) {
                return ImeMode.Auto;
            } else if(input == LIST_IMEMODE_DISABLED) {
                return ImeMode.Disabled;
            } else if(input == LIST_IMEMODE_INACTIVE) {
                return ImeMode.Inactive;
            }
            throw new Exception(string.Format("[ERROR], ToImeMode(): An ImeMode is expected but {0} is set", input));
        }

        /// <summary>
        /// The text is placed under the English locale unchanged; no check is made on it here, so
        /// an empty or null label is not caught by this helper.
        /// </summary>
        public static LocalizedLabel ToEnglishLabel(string input) {
            return new LocalizedLabel(input, ENGLISH_LANGUAGE_CODE);
        }

        public static LocalizedLabel ToThaiLabel(string input) {
            return new LocalizedLabel(input, THAI_LANGUAGE_CODE);
        }
        /// <summary>
        /// Builds the entity metadata and its primary name attribute and sends both in one
        /// CreateEntityRequest, because that request takes the entity and its primary attribute
        /// together. Unlike the attribute methods below, this method reads its choices
        /// case-insensitively and falls back to defaults rather than throwing on unknown text.
        /// </summary>
        public static void CreateEntity(OrganizationServiceProxy serviceProxy,
            // entity
            string entitySchemaName, string entityOwnershipType, string entityIsActivity,
            string entityDescription, string entityDisplayNameEN, string entityDisplayNameTH,
            string entityDisplayCollectionNameEN, string entityDisplayCollectionNameTH,
            // primary attribute
            string primaryAttributeSchema, string primaryAttributeRequiredLevel,
            string primaryAttributeMaxLength, string primaryAttributeFormat, string primaryAttributeDescription,
            string primaryAttributeDisplaynameEN, string primaryAttributeDisplaynameTH) {
            // Create an entity 
            // ref : http://stackoverflow.com/questions/26143712/create-custom-entity-with-sdk-c-sharp

            // Instantiate an EntityMetadata object.
            EntityMetadata entityMetadata = new EntityMetadata {
                SchemaName = entitySchemaName,
                Description = new Label(entityDescription, ENGLISH_LANGUAGE_CODE), // English Only

            };

            // ToUpper makes the test case-insensitive, so "user" or "User" selects UserOwned; any
            // other text, including a typo, becomes OrganizationOwned. A null argument throws
            // NullReferenceException here, before any request is made.
            string temp_entityOwnershipType = entityOwnershipType.ToUpper();
            if (temp_entityOwnershipType == "USER")
                entityMetadata.OwnershipType = OwnershipTypes.UserOwned;
            else // ORGANIZATION
                entityMetadata.OwnershipType = OwnershipTypes.OrganizationOwned;

            // TRUE, T, YES or Y in any case mark the entity as an activity; "1", "no" or an empty
            // string all give false.
            string temp_entityIsActivity = entityIsActivity.ToUpper();
            if (temp_entityIsActivity == "TRUE" || temp_entityIsActivity == "T" || temp_entityIsActivity == "YES" || temp_entityIsActivity == "Y")
                entityMetadata.IsActivity = true;
            else                
                entityMetadata.IsActivity = false;
                        
            // One Label carries both locales, English first and Thai second. The collection name
            // and the primary attribute's display name repeat the same pattern.
            Label displayName = new Label(); 
            LocalizedLabel label1 = new LocalizedLabel(entityDisplayNameEN, ENGLISH_LANGUAGE_CODE); // English
            displayName.LocalizedLabels.Add(label1);
            LocalizedLabel label2 = new LocalizedLabel(entityDisplayNameTH, THAI_LANGUAGE_CODE); // Thai
            displayName.LocalizedLabels.Add(label2);
            entityMetadata.DisplayName = displayName;

            //  ***** English and Thai
            Label displayCollectionName = new Label();
            // label1 and label2 are reassigned to new objects rather than changed, so the labels
            // already added to the entity's display name stay as they were.
            label1 = new LocalizedLabel(entityDisplayCollectionNameEN, ENGLISH_LANGUAGE_CODE); // English
            displayCollectionName.LocalizedLabels.Add(label1);
            label2 = new LocalizedLabel(entityDisplayCollectionNameTH, THAI_LANGUAGE_CODE); // Thai
            displayCollectionName.LocalizedLabels.Add(label2);
            entityMetadata.DisplayCollectionName = displayCollectionName;

            // Create Primary Attribute (always be text field)
            StringAttributeMetadata primaryAttribute = new StringAttributeMetadata {
                SchemaName = primaryAttributeSchema,
                MaxLength = Convert.ToInt32(primaryAttributeMaxLength),
                Format = StringFormat.Text
            };
            // Unlike ToAttributeRequiredLevelManagedProperty, this branch never throws for unknown
            // text. Anything that is not NONE, REQUIRED or RECOMMENDED, such as a misspelling or an
            // empty cell, also becomes None, since SystemRequired cannot be set on a custom
            // attribute. "Required" again maps to ApplicationRequired.
            string temp_primaryAttributeRequiredLevel = primaryAttributeRequiredLevel.ToUpper();
            if (temp_primaryAttributeRequiredLevel == "NONE") {
                primaryAttribute.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.None);
            } else  if (temp_primaryAttributeRequiredLevel == "REQUIRED") {
                primaryAttribute.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.ApplicationRequired);
            } else if (temp_primaryAttributeRequiredLevel == "RECOMMENDED") {
                primaryAttribute.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.Recommended);
            } else { // NONE
                primaryAttribute.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.None);
            }

            // A new Label is assigned to the displayName variable, so the entity's DisplayName set
            // earlier keeps its own labels.
            displayName = new Label(); // Thai and English
            label1 = new LocalizedLabel(primaryAttributeDisplaynameEN, ENGLISH_LANGUAGE_CODE); // English
            displayName.LocalizedLabels.Add(label1);
            label2 = new LocalizedLabel(primaryAttributeDisplaynameTH, THAI_LANGUAGE_CODE); // Thai
            displayName.LocalizedLabels.Add(label2);
            primaryAttribute.DisplayName = displayName;
            // Like the entity description, the primary attribute's description is stored under the
            // English locale only.
            primaryAttribute.Description = new Label(primaryAttributeDescription, ENGLISH_LANGUAGE_CODE);
            
            // Create the request.
            CreateEntityRequest createRequest = new CreateEntityRequest {
                Entity = entityMetadata,
                PrimaryAttribute = primaryAttribute
            };

            // Execute the request.
            serviceProxy.Execute(createRequest);
        }

        /// <summary>
        /// Sends one DeleteEntityRequest, passing the given name as the LogicalName. No existence
        /// check is made first, and any error raised by Execute reaches the caller.
        /// </summary>
        public static void DeleteEntity(OrganizationServiceProxy serviceProxy, string entitySchemaName) {            
            // Create the request.
            DeleteEntityRequest deleteRequest = new DeleteEntityRequest {
                LogicalName = entitySchemaName
            };

            // Execute the request.
            serviceProxy.Execute(deleteRequest);
        }

        /// <summary>
        /// Creates one single-line text field on the named entity. The initializer converts the
        /// required level, then the length, then the format, so the first bad value in that order
        /// throws before the request is built. For example, "Required", "100" and "Email" give an
        /// ApplicationRequired e-mail field with a maximum length of 100.
        /// </summary>
        public static void CreateASingleLineText(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description,
            string format, string maxLength) {
            // Instantiate a StringAttributeMetadata object.         
            StringAttributeMetadata metadata = new StringAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the attribute
                SchemaName = schemaName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),
                MaxLength = ToInt(maxLength),
                Format = ToStringFormat(format),
            };

            // Labels are added English first, then Thai, in the same order used for entity labels.
            Label displayName = new Label(); 

            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));
            metadata.DisplayName = displayName;
            metadata.Description = new Label(description, ENGLISH_LANGUAGE_CODE);

            // EXECUTE
            CreateAttributeRequest createAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            // Execute is the only server call. Any error from it propagates unchanged to the
            // caller.
            serviceProxy.Execute(createAttributeRequest);
        }

        /// <summary>
        /// Creates a two-option field whose true option has value 1 and false option has value 0.
        /// The two option labels carry English text only, while the field's display name has both
        /// locales. trueText and falseText are used as given without any check.
        /// </summary>
        public static void CreateABoolean(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description,
            string trueText, string falseText) {
            // The display name is built before the metadata so it can be set inside the
            // initializer, unlike CreateASingleLineText, which sets it afterwards.
            Label displayName = new Label();
            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));

            // Instantiate a BooleanAttributeMetadata object.         
            BooleanAttributeMetadata metadata = new BooleanAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the Boolean Attribute

                SchemaName = schemaName,
                DisplayName = displayName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),

                Description = new Label(description, ENGLISH_LANGUAGE_CODE),
                OptionSet = new BooleanOptionSetMetadata(
                        new OptionMetadata(new Label(trueText, ENGLISH_LANGUAGE_CODE), 1),
                        new OptionMetadata(new Label(falseText, ENGLISH_LANGUAGE_CODE), 0)
                    )
            };

            // EXECUTE
            CreateAttributeRequest createBooleanAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            serviceProxy.Execute(createBooleanAttributeRequest);
        }


        /// <summary>
        /// Both format and imeMode must match the listed spellings exactly. For example, "DateOnly"
        /// with "Auto" is accepted, while "Date Only" throws from ToDateTimeFormat before ImeMode
        /// is read.
        /// </summary>
        public static void CreateADateTime(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description,
            string format, string imeMode) {
            Label displayName = new Label();
            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));

            // Instantiate a DateTimeAttributeMetadata object.         
            DateTimeAttributeMetadata metadata = new DateTimeAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the attribute
                SchemaName = schemaName,
                DisplayName = displayName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),

                Description = new Label(description, ENGLISH_LANGUAGE_CODE),
                Format = ToDateTimeFormat(format),
                ImeMode = ToImeMode(imeMode),
                
            };

            // EXECUTE
            CreateAttributeRequest createAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            // Execute the request.
            serviceProxy.Execute(createAttributeRequest);
        }

        /// <summary>
        /// The bounds are parsed as double and the precision as int. For example, "1000000", "0"
        /// and "2" give a range from 0 to 1000000 with two decimal places. PrecisionSource is the
        /// same fixed value for every money field created here, not taken from input.
        /// </summary>
        public static void CreateAMoney(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description,
            string maxValue, string minValue, string precision, string imeMode) {
            Label displayName = new Label();
            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));

            // Instantiate a MoneyAttributeMetadata object.         
            MoneyAttributeMetadata metadata = new MoneyAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the attribute
                SchemaName = schemaName,
                DisplayName = displayName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),

                Description = new Label(description, ENGLISH_LANGUAGE_CODE),
                MaxValue = ToDouble(maxValue),
                MinValue = ToDouble(minValue),
                Precision = ToInt(precision),
                PrecisionSource = 1,
                ImeMode = ToImeMode(imeMode)
            };

            // EXECUTE
            CreateAttributeRequest createAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            // Execute the request.
            serviceProxy.Execute(createAttributeRequest);
        }

        /// <summary>
        /// The bounds are parsed as double and then cast to decimal, so each passes through double
        /// precision first; for example, "123.45" becomes 123.45 as a double and then 123.45m. A
        /// double outside decimal's range makes the cast throw OverflowException.
        /// </summary>
        public static void CreateADecimal(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description,
            string maxValue, string minValue, string precision) {
            Label displayName = new Label();
            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));

            // Instantiate a DecimalAttributeMetadata object.         
            DecimalAttributeMetadata metadata = new DecimalAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the attribute
                SchemaName = schemaName,
                DisplayName = displayName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),

                Description = new Label(description, ENGLISH_LANGUAGE_CODE),

                MaxValue = (decimal) ToDouble(maxValue),
                MinValue = (decimal) ToDouble(minValue),
                Precision = ToInt(precision)
            };

            // EXECUTE
            CreateAttributeRequest createAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            // Execute the request.
            serviceProxy.Execute(createAttributeRequest);
        }
        /// <summary>
        /// The bounds are read as double and rounded up before conversion, so "99.2" gives 100 and
        /// "-5.7" gives -5. A value beyond the Int32 range makes Convert.ToInt32 throw
        /// OverflowException. The format is always IntegerFormat.None.
        /// </summary>
        public static void CreateAnInteger(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description,
            string maxValue, string minValue) {
            Label displayName = new Label();
            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));

            // Instantiate an IntegerAttributeMetadata object.         
            IntegerAttributeMetadata metadata = new IntegerAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the attribute
                SchemaName = schemaName,
                DisplayName = displayName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),

                Description = new Label(description, ENGLISH_LANGUAGE_CODE),
                Format = IntegerFormat.None, 
                MaxValue = Convert.ToInt32(Math.Ceiling(ToDouble(maxValue))),
                MinValue = Convert.ToInt32(Math.Ceiling(ToDouble(minValue)))
            };

            // EXECUTE
            CreateAttributeRequest createAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            // Execute the request.
            serviceProxy.Execute(createAttributeRequest);
        }

        /// <summary>
        /// The memo format goes through ToStringFormat, so it accepts the same five names as the
        /// single-line text field.
        /// </summary>
        public static void CreateAMemo(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description,
            string format, string maxLength, string imeMode) {
            // MaxLength goes through ToInt, so "2000" works but "2000.0" throws FormatException.
            // The imeMode text is converted last in the initializer, after the format and the
            // length.
            Label displayName = new Label();
            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));

            // Instantiate a MemoAttributeMetadata object.         
            MemoAttributeMetadata metadata = new MemoAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the attribute

                SchemaName = schemaName,
                DisplayName = displayName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),

                Description = new Label(description, ENGLISH_LANGUAGE_CODE),

                Format = ToStringFormat(format),
                MaxLength = ToInt(maxLength),
                ImeMode = ToImeMode(imeMode)
            };

            // EXECUTE
            CreateAttributeRequest createAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            // Execute the request.
            serviceProxy.Execute(createAttributeRequest);
        }

        /// <summary>
        /// Adds a picklist field tied to a global option set that is identified only by
        /// globalOptionsetName with IsGlobal set; no options are listed here. LogicalName is given
        /// the same text as SchemaName.
        /// </summary>
        public static void CreateAGlobalOptionset(OrganizationServiceProxy serviceProxy, string entitySchemaName,
            string schemaName, string requiredLevel,
            string englishLabelText, string thaiLabelText, string description, string globalOptionsetName) {
            Label displayName = new Label();
            displayName.LocalizedLabels.Add(ToEnglishLabel(englishLabelText));
            displayName.LocalizedLabels.Add(ToThaiLabel(thaiLabelText));

            // Instantiate a PicklistAttributeMetadata object.         
            PicklistAttributeMetadata metadata = new PicklistAttributeMetadata {
                // These properties are inherited from the AttributeMetadata and are
                // used to create the attribute
                SchemaName = schemaName,
                LogicalName = schemaName,
                DisplayName = displayName,
                RequiredLevel = new AttributeRequiredLevelManagedProperty(ToAttributeRequiredLevelManagedProperty(requiredLevel)),

                Description = new Label(description, ENGLISH_LANGUAGE_CODE),
                OptionSet = new OptionSetMetadata()
                {
                    IsGlobal = true,
                    Name = globalOptionsetName,
                }
            };

            // EXECUTE
            CreateAttributeRequest createAttributeRequest = new CreateAttributeRequest {
                EntityName = entitySchemaName, // The logical name of the entity that owns the attribute
                Attribute = metadata
            };

            // Execute the request.
            serviceProxy.Execute(createAttributeRequest);
        }

    }
}
