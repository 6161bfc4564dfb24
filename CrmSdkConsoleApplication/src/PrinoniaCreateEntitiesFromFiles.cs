/*
 * Drives schema creation from CSV files: CreateEntityFromCSVFile reads an entity list, creates
 * each entity, then opens the attribute file named in that row's AttributeFile column and passes
 * every row of it to CreateAnAttribute, which picks a PrinoniaEntityUtils helper by the row's
 * AttributeType. Rows are addressed by a zero-based index into PrinoniaColumns, and each cell is
 * fetched by header name through PrinoniaCSVUtils.GetStringValue. Errors are contained at three
 * levels, the entity, its attribute file and each attribute row, so one bad line is reported and
 * the run moves on. Once creation finishes, the same entity list drives deletion, either
 * unconditionally or after a console prompt.
 */
using System;
using System.Linq;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;

using LanroRen;
using CalveZa;

namespace CrmSdkConsoleApplication
{
    /// <summary>
    /// Holds no state; the proxy and the parsed columns are passed into each call.
    /// </summary>
    class PrinoniaCreateEntitiesFromFiles
    {
        /// <summary>
        /// Creates one attribute from row index of the attribute table on the entity named
        /// entitySchemaName; failures are thrown back to the caller, whose per-row catch prints
        /// them.
        /// </summary>
        protected void CreateAnAttribute(Microsoft.Xrm.Sdk.Client.OrganizationServiceProxy serviceProxy, int index, string entitySchemaName, PrinoniaColumns attributes)
        {
            string attributeType = PrinoniaCSVUtils.GetStringValue(index, attributes, "AttributeType");
            // Lowercased before it reaches the helpers, e.g. "new_Car" becomes "new_car", the same
            // form the delete loop later passes to DeleteEntity.
            entitySchemaName = entitySchemaName.ToLower();

            // Matching is exact and case-sensitive, and the chain has no final else: a value such
            // as "singlelinetext" or "Image" matches nothing and the row is skipped without any
            // message.
            if (attributeType == "SingleLineText")
            {
                PrinoniaEntityUtils.CreateASingleLineText(
                    serviceProxy,
                    entitySchemaName,
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "SchemaName"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "RequiredLevel"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_TH"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Description_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "StringFormat"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MaxLength"));
            }
            else if (attributeType == "OptionSet")
            {
                // OptionSet rows return without creating anything, so they are silently skipped.
                return;
            }
            else if (attributeType == "TwoOptions")
            {
                PrinoniaEntityUtils.CreateABoolean(
                    serviceProxy,
                    entitySchemaName,
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "SchemaName"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "RequiredLevel"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_TH"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Description_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Boolean01"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Boolean00"));
            }
            else if (attributeType == "WholeNumber")
            {
                PrinoniaEntityUtils.CreateAnInteger(
                    serviceProxy,
                    entitySchemaName,
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "SchemaName"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "RequiredLevel"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_TH"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Description_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MaximumValue"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MinimumValue"));
            }
            else if (attributeType == "FloatingPoint")
            {
                // Unlike the OptionSet branch, this throws; the caller's per-row catch prints it
                // and the next attribute is tried.
                throw new Exception("Floating point attribute is not supported for now");
            }
            else if (attributeType == "DecimalNumber")
            {
                PrinoniaEntityUtils.CreateADecimal(
                    serviceProxy,
                    entitySchemaName,
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "SchemaName"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "RequiredLevel"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_TH"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Description_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MaximumValue"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MinimumValue"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Precision"));
            }
            else if (attributeType == "Currency")
            {
                PrinoniaEntityUtils.CreateAMoney(
                    serviceProxy,
                    entitySchemaName,
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "SchemaName"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "RequiredLevel"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_TH"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Description_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MaximumValue"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MinimumValue"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Precision"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "IMEMode"));
            }
            else if (attributeType == "MultipleLineText")
            {
                PrinoniaEntityUtils.CreateAMemo(
                    serviceProxy,
                    entitySchemaName,
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "SchemaName"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "RequiredLevel"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_TH"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Description_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MemoFormat"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "MaxLength"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "IMEMode"));
            }
            else if (attributeType == "DateAndTime")
            {
                PrinoniaEntityUtils.CreateADateTime(
                    serviceProxy,
                    entitySchemaName,
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "SchemaName"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "RequiredLevel"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DisplayName_TH"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "Description_EN"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "DateTimeFormat"),
                    PrinoniaCSVUtils.GetStringValue(index, attributes, "IMEMode"));
            }
            else if (attributeType == "" || attributeType == "Unknown" || attributeType == "Lookup")
            {
                // Each parameter is passed through as the raw cell string. The PrinoniaEntityUtils
                // helpers do any parsing of them.
                throw new Exception("NULL string or unsupported type is returned from GetStringValue() under MapAttribute()");
            }
        }//CreateAnAttribute()


        /// <summary>
        /// Creates every entity listed in fileName, then each entity's attributes from the file
        /// named in its AttributeFile column, and finally deletes the entities it listed: with
        /// promptForDelete, only when the user agrees.
        /// </summary>
        public void CreateEntityFromCSVFile(Microsoft.Xrm.Sdk.Client.OrganizationServiceProxy serviceProxy, bool promptForDelete, string fileName)
        {
            // Declared outside the try because it is reused: first for the entity list, then
            // reassigned to a new reader for each entity's attribute file.
            PrinoniaReadCSV csvReader;

            try
            {
                //
                // read .csv file
                //
                csvReader = new PrinoniaReadCSV(fileName);
                PrinoniaColumns entities = new PrinoniaColumns();
                // The using disposes the reader as soon as the whole file is loaded into entities,
                // so no file stays open during the slow service calls that follow.
                using (csvReader)
                    csvReader.ReadFile(entities, true); /* true: reading .csv file with COMMA separated line */
                Console.WriteLine();
                Console.WriteLine("All entities have been loaded from {0} ...", fileName);
                Console.WriteLine("This could be slow, please be patient ...");

                //
                // zero base index
                //
                using (serviceProxy)
                {
                    // Turns on early-bound type support on the proxy before any request is sent.
                    serviceProxy.EnableProxyTypes();

                    // The first column's cellCount sets the number of rows: if it is 3, i runs 0,
                    // 1, 2 and each GetStringValue call below reads row i from the named column.
                    for (int i = 0; i < entities[0].cellCount; i++)
                    {
                        //
                        // Create an entity
                        //
                        try
                        {
                            // Fifteen cells of row i are handed over as raw strings; the P_
                            // columns are the ones PrinoniaEntityMap applies to the primary string
                            // field rather than to the entity.
                            PrinoniaEntityUtils.CreateEntity(
                                serviceProxy,
                                PrinoniaCSVUtils.GetStringValue(i, entities, "SchemaName"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "OwnershipType"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "IsActivity"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "Description_EN"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "DisplayName_EN"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "DisplayName_TH"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "DisplayCollectionName_EN"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "DisplayCollectionName_TH"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "P_SchemaName"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "P_RequiredLevel"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "P_MaxLength"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "P_Format"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "P_Description_EN"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "P_DisplayName_EN"),
                                PrinoniaCSVUtils.GetStringValue(i, entities, "P_DisplayName_TH"));
                            Console.WriteLine("*******************************************************************");
                            Console.WriteLine(String.Format("The new entity '{0}' has been created.", PrinoniaCSVUtils.GetStringValue(i, entities, "SchemaName")));
                            Console.WriteLine("*******************************************************************");
                        }
                        catch (Exception ex)
                        {
                            // A failed entity is only reported; the loop still goes on to its
                            // attribute file, so attributes are attempted against an entity that
                            // may be missing, and each such row then fails in its own catch below.
                            Console.WriteLine("\n");
                            Console.WriteLine("*******************************************************************************");
                            Console.WriteLine("[ERROR]: {0}", ex.Message);
                            Console.WriteLine("*******************************************************************************");
                        }

                        //
                        // create attributes of this entity
                        //
                        try
                        {
                            // The AttributeFile cell names a second CSV file, read with the same
                            // reader class and comma separation; a missing or unreadable file is
                            // caught below and only skips this entity's attributes.
                            csvReader = new PrinoniaReadCSV(PrinoniaCSVUtils.GetStringValue(i, entities, "AttributeFile"));
                            PrinoniaColumns attributes = new PrinoniaColumns();
                            using (csvReader)
                            {
                                csvReader.ReadFile(attributes, true);

                                //
                                // zero base index
                                //
                                for (int j = 0; j < attributes[0].cellCount; j++)
                                {
                                    // The attribute's SchemaName is echoed before it is attempted,
                                    // so an error line that follows belongs to the name printed
                                    // just above it.
                                    Console.WriteLine(PrinoniaCSVUtils.GetStringValue(j, attributes, "SchemaName"));
                                    try
                                    {
                                        // The entity name comes from row i of the entity table,
                                        // while the attribute values come from row j of the
                                        // attribute table.
                                        CreateAnAttribute(serviceProxy, j, PrinoniaCSVUtils.GetStringValue(i, entities, "SchemaName"), attributes);
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine();
                                        Console.WriteLine(String.Format("!! ERROR !! Message: \"{0}\"", ex.Message));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached when the attribute file cannot be opened or read; the
                            // remaining entities are still processed.
                            Console.WriteLine();
                            Console.WriteLine(String.Format("!! ERROR !! Message: \"{0}\"", ex.Message));
                        }
                    }//for

                    Console.WriteLine("\nCreate entities completed!!");
                    Console.WriteLine("###################################################################");
                    Console.WriteLine();
                    Console.WriteLine();
                }

                // Without a prompt the listed entities are deleted.
                var yes = true;
                // Asked once for the whole list, after all creation has finished.
                if (promptForDelete)
                {
                    Console.Write("\nDo you want these custom entities deleted? (y/n): ");
                    string answer = Console.ReadLine();
                    // Only the first character counts: "yes", "Y" or "yep" all confirm, while an
                    // empty line or "n" keeps the entities.
                    yes = answer.StartsWith("y") || answer.StartsWith("Y");
                }
                if (!yes)
                {
                    Console.WriteLine("\n!! BYE !!");
                    Console.WriteLine("###################################################################");
                    return;
                }

                // Deletes every row of the entity list, including entities whose creation failed
                // above; this loop has no per-row catch, so the first failed delete stops it and
                // the exception goes to the outer catch.
                for (int i = 0; i < entities[0].cellCount; i++)
                {
                    // Same lowercasing as in CreateAnAttribute, e.g. "new_Car" is deleted as
                    // "new_car".
                    string logicalName = PrinoniaCSVUtils.GetStringValue(i, entities, "SchemaName").ToLower();
                    PrinoniaEntityUtils.DeleteEntity(serviceProxy, logicalName);
                    Console.WriteLine("{0} is deleted", logicalName);
                }
                Console.WriteLine("\nDelete entities completed!!");
                Console.WriteLine("###################################################################");
            }
            catch (Exception ex)
            {
                // Errors that escape the per-row handlers, such as an unreadable entity file or a
                // failed delete, are passed on to the caller.
                throw ex;
            }
        }//CreateEntityFromCSVFile()


    }//class
}
