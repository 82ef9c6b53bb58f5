/*
 * Checks CsvCheckerClass against small CSV files written in Shift_JIS or in UTF-8 without a
 * byte-order mark. ExcelClass answers "OK" for a header that holds both 氏名（姓） and 氏名（名）, whether
 * bare or quoted, and "NG" for a header without them. After an accepted header, column_value
 * checks the rows. When rows are faulty it returns false and builds ErrorMessage with one line per
 * faulty row.
 */
using System.Text;
using Xunit;

namespace WindowsFormsApplication3.Tests
{
    public class CsvCheckerTests
    {
        /// <summary>
        /// Four cases: each encoding with the header cells bare, and each encoding with every
        /// header cell wrapped in double quotes; the data row is never quoted.
        /// </summary>
        [Theory]
        [InlineData("Shift_JIS", "")]
        [InlineData("UTF-8", "")]
        [InlineData("Shift_JIS", "\"")]
        [InlineData("UTF-8", "\"")]
        public void NameColumnsAreFoundInEitherEncodingPlainOrQuoted(string encoding, string quote)
        {
            Ui.Run(() =>
            {
                // Passing false to UTF8Encoding omits the byte-order mark, so the file starts
                // directly with the header bytes.
                var csv = Ui.WriteCsv(Ui.TempFolder(), encoding == "UTF-8" ? new UTF8Encoding(false) : Encoding.GetEncoding(encoding), new[]
                {
                    $"{quote}社名{quote},{quote}氏名（姓）{quote},{quote}氏名（名）{quote}",
                    "山田商事,山田,太郎",
                });

                Assert.Equal("OK", new CsvCheckerClass().ExcelClass(csv));
            });
        }

        [Fact]
        public void CsvWithoutNameColumnsIsRefused()
        {
            Ui.Run(() =>
            {
                // The header has a company and a phone column but neither name column.
                var csv = Ui.WriteCsv(Ui.TempFolder(), Encoding.GetEncoding("Shift_JIS"), new[] { "社名,TEL(A)", "山田商事,03-1234-5678" });

                Assert.Equal("NG", new CsvCheckerClass().ExcelClass(csv));
            });
        }

        [Fact]
        public void QuotedCommasShortRowsAndATrailingBlankLineAreRead()
        {
            Ui.Run(() =>
            {
                // The four-column header against a three-column data row makes a short row, the
                // quoted memo holds a comma that must not split the field, and the empty string
                // adds a trailing blank line.
                var csv = Ui.WriteCsv(Ui.TempFolder(), Encoding.GetEncoding("Shift_JIS"), new[]
                {
                    "氏名（姓）,氏名（名）,メモ,〒(A)",
                    "山田,太郎,\"午後は不在,03-1234-5678\"",
                    "",
                });
                var checker = new CsvCheckerClass();
                Assert.Equal("OK", checker.ExcelClass(csv));

                // ErrorMessage is the assertion's message, so a failure shows what the checker
                // reported.
                Assert.True(checker.column_value(), checker.ErrorMessage);
            });
        }

        [Fact]
        public void TooLongAndEmptyNamesAreReportedByLine()
        {
            Ui.Run(() =>
            {
                // Row 2 has a 30-character surname and a 20-character given name, row 3 has both
                // names empty, and row 4 is valid and adds nothing to the message.
                var csv = Ui.WriteCsv(Ui.TempFolder(), Encoding.GetEncoding("Shift_JIS"), new[]
                {
                    "氏名（姓）,氏名（名）",
                    new string('長', 30) + "," + new string('名', 20),
                    ",",
                    "山田,太郎",
                });
                var checker = new CsvCheckerClass();
                Assert.Equal("OK", checker.ExcelClass(csv));

                Assert.False(checker.column_value());
                Assert.Equal("   2行目：氏名（姓）/（名）は50文字まで登録可能です。\n   3行目：氏名（姓）/（名）が未入力です。\n", checker.ErrorMessage);
            });
        }
    }
}
