/*
 * Translates cells of the entity-definition CSV into CRM metadata: MapEntityFields walks every
 * column for one row index, and MapEntityField routes each cell by its header onto either the
 * EntityMetadata or the primary StringAttributeMetadata passed in. Both objects are filled in
 * place and must be created by the caller before the call. English and TH display labels are
 * appended to one shared Label, so either order of columns keeps both, whereas descriptions are
 * replaced. Headers that are recognised but unused return without effect, and any other header
 * throws, so a stray column in the file stops the mapping.
 */
using System;
using LanroRen;
using CalveZa;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk;


namespace CrmSdkConsoleApplication
{
    /// <summary>
    /// Holds only constants and static methods; the header strings are the exact, case-sensitive
    /// column titles that MapEntityField compares against.
    /// </summary>
    class PrinoniaEntityMap
    {
        public const string HEADER_SCHEMANAME = "SchemaName";
        public const string HEADER_DISPLAYNAME_EN = "DisplayName_EN";
        public const string HEADER_DISPLAYCOLLECTIONAME_EN = "DisplayCollectionName_EN";
        public const string HEADER_DESCRIPTION_EN = "Description_EN";
        public const string HEADER_DISPLAYNAME_TH = "DisplayName_TH";
        public const string HEADER_DISPLAYCOLLECTIONNAME_TH = "DisplayCollectionName_TH";
        public const string HEADER_DESCRIPTION_TH = "Description_TH";
        public const string HEADER_OWNERSHIPTYPE = "OwnershipType";
        public const string HEADER_ISACTIVITY = "IsActivity";
        public const string HEADER_P_SCHEMANAME = "P_SchemaName";
        public const string HEADER_P_REQUIREDLEVEL = "P_RequiredLevel";
        public const string HEADER_P_MAXLENGTH = "P_MaxLength";
        public const string HEADER_P_FORMAT = "P_Format";
        public const string HEADER_P_DISPLAYNAME_EN = "P_DisplayName_EN";
        public const string HEADER_P_DESCRIPTION_EN = "P_Description_EN";
        public const string HEADER_P_DISPLAYNAME_TH = "P_DisplayName_TH";
        public const string HEADER_P_DESCRIPTION_TH = "P_Description_TH";
        public const string HEADER_F_ATTRIBUTEFILE = "AttributeFile";
        public const string HEADER_F_RELATIONSHIPFILEOTM = "RelationshipFileOTM";
        public const string HEADER_F_RELATIONSHIPFILEMTM = "RelationshipFileMTM";

        /// <summary>
        /// Applies one cell: columnName picks the target property and input is the raw cell text;
        /// entity and primaryField are changed in place, and primaryField is touched only for the
        /// P_ headers it sets.
        /// </summary>
        public static void MapEntityField(string columnName, string input, EntityMetadata entity, StringAttributeMetadata primaryField)
        {
            if (columnName == HEADER_SCHEMANAME)
            {
                entity.SchemaName = input;
            }
            else if (columnName == HEADER_DISPLAYNAME_EN)
            {
                // Reusing an existing Label lets DisplayName_EN and DisplayName_TH end up in one
                // Label with two localized entries, whichever column is mapped first.
                Label l = entity.DisplayName != null ? entity.DisplayName : new Label();
                // ENGLISH_LANGUAGE_CODE is 1033, the English (United States) locale ID. The CRM
                // SDK keys each LocalizedLabel by its LCID.
                LocalizedLabel ll = new LocalizedLabel(input, PrinoniaEntityUtils.ENGLISH_LANGUAGE_CODE);
                l.LocalizedLabels.Add(ll);
                entity.DisplayName = l;
            }
            else if (columnName == HEADER_DISPLAYCOLLECTIONAME_EN)
            {
                Label l = entity.DisplayCollectionName != null ? entity.DisplayCollectionName : new Label();
                LocalizedLabel ll = new LocalizedLabel(input, PrinoniaEntityUtils.ENGLISH_LANGUAGE_CODE);
                l.LocalizedLabels.Add(ll);
                entity.DisplayCollectionName = l;
            }
            else if (columnName == HEADER_DESCRIPTION_EN)
            {
                // Unlike the display names, the description is replaced by a new single-language
                // Label each time.
                entity.Description = new Label(input, PrinoniaEntityUtils.ENGLISH_LANGUAGE_CODE);
            }
            else if (columnName == HEADER_DISPLAYNAME_TH)
            {
                Label l = entity.DisplayName != null ? entity.DisplayName : new Label();
                // THAI_LANGUAGE_CODE is 1054, the Thai locale ID. It is added alongside any English
                // label already on DisplayName.
                LocalizedLabel ll = new LocalizedLabel(input, PrinoniaEntityUtils.THAI_LANGUAGE_CODE);
                l.LocalizedLabels.Add(ll);
                entity.DisplayName = l;
            }
            else if (columnName == HEADER_DISPLAYCOLLECTIONNAME_TH)
            {
                Label l = entity.DisplayCollectionName != null ? entity.DisplayCollectionName : new Label();
                LocalizedLabel ll = new LocalizedLabel(input, PrinoniaEntityUtils.THAI_LANGUAGE_CODE);
                l.LocalizedLabels.Add(ll);
                entity.DisplayCollectionName = l;
            }
            else if (columnName == HEADER_DESCRIPTION_TH)
            {
                // TH descriptions are accepted but not stored; input under this header has no
                // effect.
                return;
            }
            else if (columnName == HEADER_OWNERSHIPTYPE)
            {
                // Case-insensitive: "user" or "User" gives UserOwned; any other text, including an
                // empty cell or "team", gives OrganizationOwned.
                string value = input.ToUpper();
                if (value == "USER")
                    entity.OwnershipType = OwnershipTypes.UserOwned;
                else
                    entity.OwnershipType = OwnershipTypes.OrganizationOwned;
            }
            else if (columnName == HEADER_ISACTIVITY)
            {
                string value = input.ToUpper();
                // TRUE, T, YES or Y in any case mark the entity as an activity; anything else,
                // such as "no" or an empty cell, sets it to false.
                if (value == "TRUE" || value == "T" || value == "YES" || value == "Y")
                    entity.IsActivity = true;
                else
                    entity.IsActivity = false;
            }
            else if (columnName == HEADER_P_SCHEMANAME)
            {
                primaryField.SchemaName = input;
            }
            else if (columnName == HEADER_P_REQUIREDLEVEL)
            {
                string value = input.ToUpper();
                // "REQUIRED" maps to ApplicationRequired. Any value not listed here, including an
                // empty cell, falls through to None: SystemRequired cannot be set on a custom field.
                if (value == "NONE")
                    primaryField.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.None);
                else if (value == "REQUIRED")
                    primaryField.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.ApplicationRequired);
                else if (value == "RECOMMENDED")
                    primaryField.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.Recommended);
                else
                    primaryField.RequiredLevel = new AttributeRequiredLevelManagedProperty(AttributeRequiredLevel.None);
            }
            else if (columnName == HEADER_P_MAXLENGTH)
            {
                // Convert.ToInt32 throws FormatException on empty or non-numeric text such as "100
                // chars", which aborts mapping of the rest of the row; "100" sets 100.
                primaryField.MaxLength = Convert.ToInt32(input);
            }
            else if (columnName == HEADER_P_FORMAT)
            {
                // The cell text is ignored: whatever the P_Format column holds, the primary field
                // gets StringFormat.Text.
                primaryField.Format = StringFormat.Text;
            }
            else if (columnName == HEADER_P_DISPLAYNAME_EN)
            {
                Label l = primaryField.DisplayName != null ? primaryField.DisplayName : new Label();
                LocalizedLabel ll = new LocalizedLabel(input, PrinoniaEntityUtils.ENGLISH_LANGUAGE_CODE);
                l.LocalizedLabels.Add(ll);
                primaryField.DisplayName = l;
            }
            else if (columnName == HEADER_P_DESCRIPTION_EN)
            {
                primaryField.Description = new Label(input, PrinoniaEntityUtils.ENGLISH_LANGUAGE_CODE);
            }
            else if (columnName == HEADER_P_DISPLAYNAME_TH)
            {
                Label l = primaryField.DisplayName != null ? primaryField.DisplayName : new Label();
                LocalizedLabel ll = new LocalizedLabel(input, PrinoniaEntityUtils.THAI_LANGUAGE_CODE);
                l.LocalizedLabels.Add(ll);
                primaryField.DisplayName = l;
            }
            else if (columnName == HEADER_P_DESCRIPTION_TH)
            {
                return;
            }
            else if (columnName == HEADER_F_ATTRIBUTEFILE)
            {
                // AttributeFile and the two relationship file columns carry file names, not
                // metadata, so they are skipped here.
                return;
            }
            else if (columnName == HEADER_F_RELATIONSHIPFILEOTM)
            {
                return;
            }
            else if (columnName == HEADER_F_RELATIONSHIPFILEMTM)
            {
                return;
            }
            else
            {
                // Any header not listed above throws, including a case variant like "schemaname",
                // so the column titles must match the constants exactly.
                throw new Exception(String.Format("ERROR: Unknown HEADER '{0}' - PrinoniaEntityMap.MapField() failed", columnName));
            }
        }//MapEntityField()


        /// <summary>
        /// Every column contributes its cell at index, in column order, so each column is expected
        /// to have a cell at that index; the first exception stops the remaining columns.
        /// </summary>
        public static void MapEntityFields(int index, PrinoniaColumns columns, EntityMetadata entity, StringAttributeMetadata primaryField)
        {
            foreach (PrinoniaColumn col in columns)
            {
                // If a header appears twice, the later column wins for properties assigned
                // outright, such as SchemaName or OwnershipType, while display names gain an extra
                // localized entry.
                MapEntityField(col.columnName, col.cells[index], entity, primaryField);
            }
        }//MapEntityFields()

    }//class
}
