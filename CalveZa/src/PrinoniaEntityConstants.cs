/*
 * Defines the fixed text keys that other code uses to name entity, property, file-reference and
 * attribute columns. They are grouped by prefix. Because these are const strings, their values are
 * copied into the code that uses them, so changing one needs that code rebuilt. Two keys in
 * different groups share the same text.
 */
namespace CalveZa
{
    public static class PrinoniaEntityConstants
    {
        /// <summary>
        /// Entity-level keys, each with English and Thai variants of the display texts.
        /// </summary>
        public const string HEADER_SCHEMANAME = "SchemaName";
        public const string HEADER_DISPLAYNAME_EN = "DisplayName_EN";
        public const string HEADER_DISPLAYCOLLECTIONAME_EN = "DisplayCollectionName_EN";
        public const string HEADER_DESCRIPTION_EN = "Description_EN";
        public const string HEADER_DISPLAYNAME_TH = "DisplayName_TH";
        public const string HEADER_DISPLAYCOLLECTIONNAME_TH = "DisplayCollectionName_TH";
        public const string HEADER_DESCRIPTION_TH = "Description_TH";
        public const string HEADER_OWNERSHIPTYPE = "OwnershipType";
        public const string HEADER_ISACTIVITY = "IsActivity";

        /// <summary>
        /// Keys with the P_ prefix for a field's schema name, required level, length, format and
        /// bilingual texts.
        /// </summary>
        public const string HEADER_P_SCHEMANAME = "P_SchemaName";
        public const string HEADER_P_REQUIREDLEVEL = "P_RequiredLevel";
        public const string HEADER_P_MAXLENGTH = "P_MaxLength";
        public const string HEADER_P_FORMAT = "P_Format";
        public const string HEADER_P_DISPLAYNAME_EN = "P_DisplayName_EN";
        public const string HEADER_P_DESCRIPTION_EN = "P_Description_EN";
        public const string HEADER_P_DISPLAYNAME_TH = "P_DisplayName_TH";
        public const string HEADER_P_DESCRIPTION_TH = "P_Description_TH";

        /// <summary>
        /// Keys that name further files, one for attributes and one each for one-to-many and
        /// many-to-many relationships.
        /// </summary>
        public const string HEADER_F_ATTRIBUTEFILE = "AttributeFile";
        public const string HEADER_F_RELATIONSHIPFILEOTM = "RelationshipFileOTM";
        public const string HEADER_F_RELATIONSHIPFILEMTM = "RelationshipFileMTM";

        /// <summary>
        /// Attribute-level keys. This one has the same value, "SchemaName", as HEADER_SCHEMANAME,
        /// so lookups by text cannot tell them apart.
        /// </summary>
        public const string HEADER_ATTRIBUTESCHEMANAME = "SchemaName";
        public const string HEADER_ATTRIBUTETYPE = "AttributeType";
        public const string HEADER_REQUIREDLEVEL = "RequiredLevel";
        public const string HEADER_MAXLENGTH = "MaxLength";
        public const string HEADER_STRINGFORMAT = "StringFormat";
        public const string HEADER_DATETIMEFORMAT = "DateTimeFormat";
        public const string HEADER_PRECISION = "Precision";
        public const string HEADER_MINIMUMVALUE = "MinimumValue";
        public const string HEADER_MAXIMUMVALUE = "MaximumValue";
        public const string HEADER_INTEGERFORMAT = "IntegerFormat";
        public const string HEADER_MEMOFORMAT = "MemoFormat";
        public const string HEADER_IMEMODE = "IMEMode";
        public const string HEADER_BOOLEAN00 = "Boolean00";
        public const string HEADER_BOOLEAN01 = "Boolean01";
    }
}
