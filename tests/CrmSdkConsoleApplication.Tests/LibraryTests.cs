/*
 * Exercises the library helpers without any server: a CSV row holding quotes and a comma, written
 * by PrinoniaWriteCSV, must read back by column name; ReadFile must stop at a blank line and fail
 * on a row wider than its header; the random helpers must give strings of the asked shape; the
 * text-to-enum converters must match names exactly; and OrganizationUtils must build the service
 * URL from server, port and organization. Reader turns a string into a UTF-8 stream, so a test can
 * hand CSV text straight to PrinoniaReadCSV.
 */
using System;
using System.IO;
using System.Text;
using CalveZa;
using LanroRen;
using Microsoft.Xrm.Sdk.Metadata;
using Xunit;

namespace CrmSdkConsoleApplication.Tests
{
    public class LibraryTests
    {
        static PrinoniaReadCSV Reader(string text)
        {
            return new PrinoniaReadCSV(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void AWrittenRowReadsBackUnchangedByColumnName()
        {
            MemoryStream file = new MemoryStream();
            // The writer is disposed at the end of this block, before file.ToArray() reads what it
            // wrote.
            using (PrinoniaWriteCSV writer = new PrinoniaWriteCSV(file))
            {
                writer.WriteRow(new PrinoniaCSVRow { "SchemaName", "Description_EN" });
                // The quotes and the comma in this value only come back intact if the writer
                // escapes them and the reader undoes that.
                writer.WriteRow(new PrinoniaCSVRow { "new_Project", "say \"hi\", then go" });
            }
            PrinoniaColumns columns = new PrinoniaColumns();

            Assert.True(Reader(Encoding.UTF8.GetString(file.ToArray())).ReadFile(columns, true));
            Assert.Equal("new_Project", PrinoniaCSVUtils.GetStringValue(0, columns, "SchemaName"));
            Assert.Equal("say \"hi\", then go", PrinoniaCSVUtils.GetStringValue(0, columns, "Description_EN"));
        }

        [Fact]
        public void ReadFileStopsAtABlankLineAndRefusesARowLongerThanTheHeader()
        {
            PrinoniaColumns columns = new PrinoniaColumns();
            Assert.True(Reader("A,B\n1,2\n\n3,4\n").ReadFile(columns, true));
            // One cell means only the row 1,2 was read; the row 3,4 after the blank line is never
            // reached.
            Assert.Equal(1, columns[0].cellCount);

            Assert.False(Reader("A,B\n1,2\n1,2,3\n").ReadFile(new PrinoniaColumns(), true));
        }

        [Fact]
        public void RandomValuesHaveTheAskedShape()
        {
            Assert.Matches("^[A-Z]{8}$", PrinoniaRandomUtils.RandomUpperCase(8));
            Assert.Matches("^[0-9]{5}$", PrinoniaRandomUtils.RandomNumber(5));
            Assert.Matches("^662[0-9]{7}$", PrinoniaRandomUtils.RandomPhoneNumber("66", "2", 7));
            // The range 3 to 5 shows that RandomInt's upper bound of 6 is exclusive.
            Assert.InRange(PrinoniaRandomUtils.RandomInt(3, 6), 3, 5);
        }

        [Fact]
        public void TextSettingsMatchTheListedNamesExactlyAndThrowOnOthers()
        {
            Assert.Equal(AttributeRequiredLevel.ApplicationRequired, PrinoniaEntityUtils.ToAttributeRequiredLevelManagedProperty("Required"));
            Assert.Equal(StringFormat.Phone, PrinoniaEntityUtils.ToStringFormat("Phone"));
            Assert.Equal(DateTimeFormat.DateAndTime, PrinoniaEntityUtils.ToDateTimeFormat("DateAndTime"));
            Assert.Equal(ImeMode.Inactive, PrinoniaEntityUtils.ToImeMode("Inactive"));
            // The lowercase "required" throws while "Required" maps, so these converters are
            // case-sensitive.
            Assert.Throws<Exception>(() => PrinoniaEntityUtils.ToAttributeRequiredLevelManagedProperty("required"));
            Assert.Throws<Exception>(() => PrinoniaEntityUtils.ToStringFormat("Fax"));
            Assert.Throws<Exception>(() => PrinoniaEntityUtils.ToDateTimeFormat("dateonly"));
            Assert.Throws<Exception>(() => PrinoniaEntityUtils.ToImeMode(null));
        }

        [Fact]
        public void TheUrlComesFromServerPortAndOrganizationOrFallsBackWithFewerArguments()
        {
            Assert.Equal("http://crm:5555/MyOrg/XRMServices/2011/Organization.svc", new OrganizationUtils(new[] { "crm", "5555", "MyOrg" }).uriString);
            // With only two arguments, the given crm and 5555 are ignored and a fixed server, port
            // and organization are used.
            Assert.Equal("http://nyc-dc1:81/AdventureWorksCycles/XRMServices/2011/Organization.svc", new OrganizationUtils(new[] { "crm", "5555" }).uriString);
        }
    }//LibraryTests class
}
