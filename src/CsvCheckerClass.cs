/*
 * Checks a CSV of contact fields in two steps: ExcelClass works out which encoding and header
 * style the file uses, then column_value checks each data row against per-field length limits and
 * collects error lines. ExcelClass reads the raw lines into excelLineArray and maps known header
 * names to column indexes kept in nullable int fields. A null index means the column is absent,
 * and column_value skips its check. The header style ExcelClass settles on is kept in a static
 * field that column_value reads, so ExcelClass must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using Microsoft.VisualBasic.FileIO;
using System.Windows.Forms;
using System.IO;
using System.Threading.Tasks;

namespace WindowsFormsApplication3
{
    public class CsvCheckerClass
    {
        #region 必要列
        /// <summary>
        /// Raw text lines from TextFieldParser.ReadLine, header first; double quotes are left in,
        /// so lines still need splitting and trimming.
        /// </summary>
        private List<string> excelLineArray = new List<string>();
        private string excelPath;
        private string imagePath;
        /// <summary>
        /// Number of lines read, header included; data rows are indexes 1 to lastRow - 1.
        /// </summary>
        private int lastRow;
        /// <summary>
        /// Number of comma-separated pieces in the header line. Bounds the header matching loop and
        /// sets the width that rows are padded to.
        /// </summary>
        private int lastColumn;
        /// <summary>
        /// Static, so every instance shares it; the last successful ExcelClass call decides how
        /// column_value reads headers.
        /// </summary>
        private static string _filetype;

        /// <summary>
        /// Zero-based index of each known header column, or null when that header was not found.
        /// </summary>
        private int? companyNameColumn;
        private int? companyNameKanaColumn;
        private int? companyPhoneNumber;
        private int? departmentNameColumn;
        private int? positionColumn;
        private int? nameseiColumn;
        private int? nameseiyomiColumn;
        private int? namemaiColumn;
        private int? namemaiyomiColumn;
        private int? phoneNumber1Column;
        private int? phoneNumber2Column;
        private int? phoneNumber4Column;
        private int? faxNoColumn;
        private int? email1Column;
        private int? email2Column;
        private int? url2Column;
        private int? url3Column;
        private int? companyZipCodeColumn;
        private int? companyAddress1Column1;
        private int? companyAddress1Column2;
        private int? companyAddress1Column3;
        private int? companyAddress2Column;
        private int? departmentZipCodeColumn;
        private int? departmentAddress1Column1;
        private int? departmentAddress1Column2;
        private int? departmentAddress1Column3;
        private int? departmentAddress2Column;
        private int? memo1Column;

        #endregion

        private string[] lines;
        /// <summary>
        /// Gets one line per failed check; no method in this class clears it, so earlier messages
        /// stay when an instance is reused.
        /// </summary>
        public string ErrorMessage;
        /// <summary>
        /// Static count of the file's lines minus one, set each time the file is opened.
        /// </summary>
        private static int csv_file_gyou;

        private void Log(string message)
        {
        }

        /// <summary>
        /// Excelファイルを解析
        /// </summary>
        /// <returns>ファイルが正常に解析できたらTrue、失敗したらFalse</returns>
        public string ExcelClass(string excelPath)
        {
            this.excelPath = excelPath;

            // Cuts the path at its last separator: C:\data\cards.csv gives C:\data\img. A path
            // with no separator makes Substring throw.
            imagePath = excelPath.Substring(0, excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + "\\img";


            // csvopen_check appends lines, so the list is replaced before each attempt.
            excelLineArray = new List<string>();//shift-jis

            //CSVを開く。
            if (!csvopen_check("Shift_JIS"))
            {
                // csvopen_check returns false only after ten failed line counts.
                return "noaccess";
            }

            // With no lines there is no header to match.
            if (lastRow == 0)
            {
                return "NG";
            }

            getHeader();



            // A header set counts as recognized only when both name columns are found.
            if (nameseiColumn != null && namemaiColumn != null)
            {
                Log(nameseiColumn.Value.ToString());
                _filetype = "getHeader";
                return "OK";
            }
            else
            {
                // Second try as UTF-8. Under the wrong encoding the Japanese header names decode
                // to other text and never match.
                excelLineArray = new List<string>();//utf8
                csvopen_check("UTF8");

                getHeader();

                // This branch decides by its own lookup in the split header, not by the index
                // fields.
                string[] headers = excelLineArray[0].Split(',');
                int nameseiIndex = Array.IndexOf(headers, "氏名（姓）");
                int namemaiIndex = Array.IndexOf(headers, "氏名（名）");

                if (nameseiIndex != -1 && namemaiIndex != -1)
                {
                    Log(nameseiColumn.Value.ToString());
                    _filetype = "getHeader";
                    return "OK";
                }
                else
                {

                  
                    // The third and fourth tries look for header names wrapped in double quotes,
                    // which ReadLine leaves in place.
                    excelLineArray = new List<string>();//"shift-jis　ヘッダー
                    csvopen_check("Shift_JIS");

                    getQuotedHeader();

                    if (nameseiColumn != null && namemaiColumn != null)
                    {
                        Log(nameseiColumn.Value.ToString());
                        _filetype = "getQuotedHeader";
                        return "OK";
                    }

                    else
                    {
                        excelLineArray = new List<string>();//utf8 ダブルクォーテーション付きヘッダー

                        csvopen_check("UTF8");

                        getQuotedHeader();

                        if (nameseiColumn != null && namemaiColumn != null)
                        {
                            Log(nameseiColumn.Value.ToString());
                            _filetype = "getQuotedHeader";
                            return "OK";
                        }
                        else
                        {
                            // None of the four encoding and quoting combinations gave both name
                            // columns.
                            return "NG";
                        }

                    }
                  
                }
            }
        }

        /// <summary>
        /// Reads the whole file with the given encoding and appends each line to excelLineArray;
        /// any value other than "UTF8" means Shift_JIS. Sets lastRow and lastColumn, and returns
        /// false only when counting the lines throws IOException ten times.
        /// </summary>
        private bool csvopen_check(string Encoding_type)
        {
            TextFieldParser parser = null;

            if (Encoding_type != "UTF8")
            {
                parser = new TextFieldParser(excelPath, Encoding.GetEncoding("Shift_JIS"));
            }
            else
            {
                parser = new TextFieldParser(excelPath, Encoding.UTF8);
            }

            // These settings affect only field parsing. ReadLine below returns each whole raw
            // line, quotes included.
            parser.TextFieldType = FieldType.Delimited;
            parser.SetDelimiters(",");



            while (!parser.EndOfData)
            {
                excelLineArray.Add(parser.ReadLine());
            }
            lastRow = excelLineArray.Count;

            // Up to ten tries, one second apart, while File.ReadAllLines throws IOException. The
            // tenth failure disposes the parser and returns false, so lastColumn is not set.
            for (int i = 1; i <= 10; i++)
            {
                try
                {
                    csv_file_gyou = File.ReadAllLines(excelPath).Length-1;
                }
                catch (System.IO.IOException)
                {
                    System.Threading.Tasks.Task.Delay(1000).Wait();
                    if (i == 10)
                    {
                        parser.Dispose();
                        return false;
                    }
                    continue;
                }

                break;
            }

            // Plain split, so commas inside quotes also count. Example: 氏名（姓）,氏名（名）,社名 gives 3,
            // and an empty file gives 0.
            lastColumn = excelLineArray.Count == 0 ? 0 : excelLineArray[0].Split(',').Length;
            parser.Dispose();
            parser.Close();

            return true;
        }

        private void getHeader()
        {

            // Assumes header names contain no commas; this split has lastColumn entries when the
            // same lines were just loaded.
            string[] csvrow1 = excelLineArray[0].Split(',');


            for (int count = 0; count <= lastColumn - 1; count++)
            {
                switch (csvrow1[count])
                {
                    case "氏名（姓）":
                        nameseiColumn = count;
                        break;
                    case "氏名（名）":
                        namemaiColumn = count;
                        break;
                    case "氏名読み(姓)":
                        nameseiyomiColumn = count;
                        break;
                    case "氏名読み(名)":
                        namemaiyomiColumn = count;
                        break;
                    case "TEL(A)":
                        phoneNumber1Column = count;
                        break;
                    case "携帯(B)":
                        phoneNumber2Column = count;
                        break;
                    case "携帯(A)":
                        phoneNumber4Column = count;
                        break;
                    case "FAX(A)":
                        faxNoColumn = count;
                        break;
                    case "電子メール(A)":
                        email1Column = count;
                        break;
                    case "電子メール(B)":
                        email2Column = count;
                        break;
                    case "社名":
                        companyNameColumn = count;
                        break;
                    case "社名読み":
                        companyNameKanaColumn = count;
                        break;
                    // TEL(B) fills companyPhoneNumber, not a department field.
                    case "TEL(B)":
                        companyPhoneNumber = count;
                        break;
                    case "〒(A)":
                        companyZipCodeColumn = count;
                        break;
                    case "住所(A)(都道府県)":
                        companyAddress1Column1 = count;
                        break;
                    case "住所(A)(市区町村)":
                        companyAddress1Column2 = count;
                        break;
                    case "住所(A)(番地)":
                        companyAddress1Column3 = count;
                        break;
                    case "住所2(A)(ビル名等)":
                        companyAddress2Column = count;
                        break;
                    case "所属":
                        departmentNameColumn = count;
                        break;
                    case "〒(B)":
                        departmentZipCodeColumn = count;
                        break;
                    case "住所(B)(都道府県)":
                        departmentAddress1Column1 = count;
                        break;
                    case "住所(B)(市区町村)":
                        departmentAddress1Column2 = count;
                        break;
                    case "住所(B)(番地)":
                        departmentAddress1Column3 = count;
                        break;
                    case "住所2(B)(ビル名等)":
                        departmentAddress2Column = count;
                        break;
                    case "役職":
                        positionColumn = count;
                        break;
                    // URL(A) fills url3Column and URL(B) fills url2Column; error messages in
                    // column_value use the header text.
                    case "URL(A)":
                        url3Column = count;
                        break;
                    case "URL(B)":
                        url2Column = count;
                        break;
                    case "メモ":
                        memo1Column = count;
                        break;
                    // Headers not listed here are ignored.
                    default:
                        continue;
                }
            }
        }

        //ダブルクォーテーション付きヘッダーをセット
        private void getQuotedHeader()
        {

            string[] csvrow1 = excelLineArray[0].Split(',');


            for (int count = 0; count <= lastColumn - 1; count++)
            {
                switch (csvrow1[count])
                {
                    case "\"氏名（姓）\"":
                        nameseiColumn = count;
                        break;
                    case "\"氏名（名）\"":
                        namemaiColumn = count;
                        break;
                    case "\"氏名読み(姓)\"":
                        nameseiyomiColumn = count;
                        break;
                    case "\"氏名読み(名)\"":
                        namemaiyomiColumn = count;
                        break;
                    case "\"TEL(A)\"":
                        phoneNumber1Column = count;
                        break;
                    case "\"携帯(B)\"":
                        phoneNumber2Column = count;
                        break;
                    case "\"携帯(A)\"":
                        phoneNumber4Column = count;
                        break;
                    case "\"FAX(A)\"":
                        faxNoColumn = count;
                        break;
                    case "\"電子メール(A)\"":
                        email1Column = count;
                        break;
                    case "\"電子メール(B)\"":
                        email2Column = count;
                        break;
                    case "\"社名\"":
                        companyNameColumn = count;
                        break;
                    case "\"社名読み\"":
                        companyNameKanaColumn = count;
                        break;
                    case "\"TEL(B)\"":
                        companyPhoneNumber = count;
                        break;
                    case "\"〒(A)\"":
                        companyZipCodeColumn = count;
                        break;
                    case "\"住所(A)(都道府県)\"":
                        companyAddress1Column1 = count;
                        break;
                    case "\"住所(A)(市区町村)\"":
                        companyAddress1Column2 = count;
                        break;
                    case "\"住所(A)(番地)\"":
                        companyAddress1Column3 = count;
                        break;
                    case "\"住所2(A)(ビル名等)\"":
                        companyAddress2Column = count;
                        break;
                    case "\"所属\"":
                        departmentNameColumn = count;
                        break;
                    case "\"〒(B)\"":
                        departmentZipCodeColumn = count;
                        break;
                    case "\"住所(B)(都道府県)\"":
                        departmentAddress1Column1 = count;
                        break;
                    case "\"住所(B)(市区町村)\"":
                        departmentAddress1Column2 = count;
                        break;
                    case "\"住所(B)(番地)\"":
                        departmentAddress1Column3 = count;
                        break;
                    case "\"住所2(B)(ビル名等)\"":
                        departmentAddress2Column = count;
                        break;
                    case "\"役職\"":
                        positionColumn = count;
                        break;
                    case "\"URL(A)\"":
                        url3Column = count;
                        break;
                    case "\"URL(B)\"":
                        url2Column = count;
                        break;
                    case "\"メモ\"":
                        memo1Column = count;
                        break;
                    default:
                        continue;
                }
            }
        }


        /// <summary>
        /// CSV の1行を列に分ける。ダブルクォーテーションで囲まれたカンマでは分けず、ヘッダーより少ない列は空文字とする
        /// </summary>
        internal static string[] SplitRow(string line, int columnCount)
        {
            // Splits at a comma only when an even number of quote characters follows it to the end
            // of the line, so the comma lies outside quotes. Quotes stay in the fields: "A,
            // Inc",03 gives "A, Inc" (with its quotes) and 03.
            var fields = new List<string>(Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)"));
            // Pads short rows so index access up to columnCount - 1 stays in range: "a,b" with 4
            // columns gives a, b, "", "". Longer rows keep their extra fields.
            while (fields.Count < columnCount)
            {
                fields.Add("");
            }
            return fields.ToArray();
        }

        /// <summary>
        /// CSVの項目をチェックする。
        /// </summary>
        public bool column_value()
        {
            bool returnvalue = true;

            // Reloads the header indexes in the style ExcelClass found. Any other value, including
            // null before any ExcelClass call, uses unquoted headers.
            if (_filetype != "getQuotedHeader")
            {
                getHeader();
            }
            else
            {
                getQuotedHeader();
            }


            for (int i = 1; i < lastRow; i++)
            {
                // Split respecting quotes and padded to the header width, so shorter rows are read
                // as empty fields.
                lines = SplitRow(excelLineArray[i], lastColumn);
                int line = i + 1;

                //<!--氏名（姓）- - 氏名（名）-->
                if (nameseiColumn != null && namemaiColumn != null)
                {
                    string txt1 = "";

                    // Quotes around fields are trimmed before measuring. 山田 and 太郎 give 山田 太郎, 5
                    // characters. Two empty fields leave only the space, length 1, which is
                    // reported as not entered.
                    txt1 += lines[nameseiColumn.Value].Trim('"');
                    txt1 += " ";
                    txt1 += lines[namemaiColumn.Value].Trim('"');

                    if (50 < (txt1.Length))
                    {
                        returnvalue = false;

                        // {0,4} right-aligns the line number in four characters.
                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "氏名（姓）/（名）");
                    }
                    else if (1 == (txt1.Length))
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}が未入力です。\n", line, "氏名（姓）/（名）");
                    }

                }

                //<!--氏名読み(姓) 氏名読み(名)-->
                if (nameseiyomiColumn != null || namemaiyomiColumn != null)
                {
                    // The space is added only when the surname reading column exists. Empty
                    // readings are not reported.
                    string txt1 = "";

                    if (nameseiyomiColumn != null)
                    {
                        txt1 += lines[nameseiyomiColumn.Value].Trim('"');
                        txt1 += " ";
                    }

                    if (namemaiyomiColumn != null)
                    {
                        txt1 += lines[namemaiyomiColumn.Value].Trim('"');
                    }

                    //全角変換
                    txt1 = Microsoft.VisualBasic.Strings.StrConv(txt1,
                        Microsoft.VisualBasic.VbStrConv.Wide, 1041);


                    // Length is measured after conversion to full-width characters.
                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "氏名読み（姓）/（名）");
                    }
                }

                if (phoneNumber1Column != null)
                {
                    // Every character other than digits and # * + , ; - is removed before
                    // counting, so spaces, brackets and quotes don't count: (03) 1234-5678 becomes
                    // 031234-5678, 11 characters.
                    var txt1 = lines[phoneNumber1Column.Value];

                    Regex _reg = new Regex(@"[^0-9#*+,;\-]");
                    txt1 = _reg.Replace(txt1, "");

                    if (20 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は20文字まで登録可能です。\n", line, "TEL(A)");
                    }
                }

                if (phoneNumber2Column != null)
                {
                    // Same filtering and 20-character limit as TEL(A).
                    var txt1 = lines[phoneNumber2Column.Value];

                    Regex _reg = new Regex(@"[^0-9#*+,;\-]");
                    txt1 = _reg.Replace(txt1, "");

                    if (20 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は20文字まで登録可能です。\n", line, "携帯(B)");
                    }
                }

                if (phoneNumber4Column != null)
                {
                    // Same filtering and 20-character limit as TEL(A).
                    var txt1 = lines[phoneNumber4Column.Value];

                    Regex _reg = new Regex(@"[^0-9#*+,;\-]");
                    txt1 = _reg.Replace(txt1, "");

                    if (20 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は20文字まで登録可能です。\n", line, "携帯(A)");
                    }
                }

                if (faxNoColumn != null)
                {
                    // Same filtering and 20-character limit as TEL(A).
                    var txt1 = lines[faxNoColumn.Value];

                    Regex _reg = new Regex(@"[^0-9#*+,;\-]");
                    txt1 = _reg.Replace(txt1, "");

                    if (20 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は20文字まで登録可能です。\n", line, "FAX(A)");
                    }
                }

                if (email1Column != null)
                {
                    // Only the enclosing quotes are trimmed; spaces count toward the 50
                    // characters.
                    string txt1 = lines[email1Column.Value];
                    txt1 = txt1.Trim('"');

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "電子メール(A)");
                    }
                }

                if (email2Column != null)
                {
                    string txt1 = lines[email2Column.Value];
                    // Same 50-character rule as 電子メール(A).
                    txt1 = txt1.Trim('"');

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "電子メール(B)");
                    }
                }

                if (companyNameColumn != null)
                {
                    // Trimmed of quotes and limited to 50 characters.
                    string txt1 = lines[companyNameColumn.Value];
                    txt1 = txt1.Trim('"');

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "社名");
                    }
                }

                if (companyNameKanaColumn != null)
                {
                    // Converted to full-width before counting, like the name readings.
                    var txt1 = lines[companyNameKanaColumn.Value];
                    txt1 = txt1.Trim('"');
                    //全角変換
                    txt1 = Microsoft.VisualBasic.Strings.StrConv(txt1,
                        Microsoft.VisualBasic.VbStrConv.Wide, 1041);

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "社名読み");
                    }
                }

                if (companyPhoneNumber != null)
                {
                    // Same filtering and 20-character limit as the other phone fields.
                    var txt1 = lines[companyPhoneNumber.Value];

                    Regex _reg = new Regex(@"[^0-9#*+,;\-]");
                    txt1 = _reg.Replace(txt1, "");

                    if (20 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は20文字まで登録可能です。\n", line, "TEL(B)");
                    }
                }

                if (companyZipCodeColumn != null)
                {
                    // Limited to 10 characters after trimming quotes; 100-0001 is 7.
                    string txt1 = lines[companyZipCodeColumn.Value];
                    txt1 = txt1.Trim('"');

                    if (10 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は10文字まで登録可能です。\n", line, "〒(A)");
                    }
                }

                if (companyAddress1Column1 != null || companyAddress1Column2 != null || companyAddress1Column3 != null)
                {
                    // The parts that exist are joined without separators, and only the total is
                    // limited to 50: 東京都 + 千代田区 + 1-1 gives 東京都千代田区1-1, 10 characters.
                    string txt1 = "";
                    if (companyAddress1Column1 != null)
                    {
                        txt1 += lines[companyAddress1Column1.Value].Trim('"');
                    }
                    if (companyAddress1Column2 != null)
                    {
                        txt1 += lines[companyAddress1Column2.Value].Trim('"');
                    }
                    if (companyAddress1Column3 != null)
                    {
                        txt1 += lines[companyAddress1Column3.Value].Trim('"');
                    }

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "住所(A)(都道府県)/(市区町村)/(番地)");
                    }
                }

                if (companyAddress2Column != null)
                {
                    // Building names have their own 50-character limit, separate from the joined
                    // address.
                    string txt1 = lines[companyAddress2Column.Value];
                    txt1 = txt1.Trim('"');

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "住所2(A)(ビル名等)");
                    }
                }

                if (departmentNameColumn != null)
                {
                    // Trimmed of quotes and limited to 50 characters.
                    string txt1 = lines[departmentNameColumn.Value];
                    txt1 = txt1.Trim('"');

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "所属");
                    }
                }

                if (departmentZipCodeColumn != null)
                {
                    // Same 10-character rule as 〒(A).
                    string txt1 = lines[departmentZipCodeColumn.Value];
                    txt1 = txt1.Trim('"');

                    if (10 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は10文字まで登録可能です。\n", line, "〒(B)");
                    }
                }

                if (departmentAddress1Column1 != null || departmentAddress1Column2 != null || departmentAddress1Column3 != null)
                {
                    // Joined and limited the same way as the (A) address parts.
                    string txt1 = "";
                    if (departmentAddress1Column1 != null)
                    {
                        txt1 += lines[departmentAddress1Column1.Value].Trim('"');
                    }
                    if (departmentAddress1Column2 != null)
                    {
                        txt1 += lines[departmentAddress1Column2.Value].Trim('"');
                    }
                    if (departmentAddress1Column3 != null)
                    {
                        txt1 += lines[departmentAddress1Column3.Value].Trim('"');
                    }

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "住所(B)(都道府県)/(市区町村)/(番地)");
                    }
                }

                if (departmentAddress2Column != null)
                {
                    // Own 50-character limit, separate from the joined (B) address.
                    string txt1 = lines[departmentAddress2Column.Value];
                    txt1 = txt1.Trim('"');

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "住所2(B)(ビル名等)");
                    }
                }

                if (positionColumn != null)
                {
                    // Trimmed of quotes and limited to 50 characters.
                    string txt1 = lines[positionColumn.Value];
                    txt1 = txt1.Trim('"');

                    if (50 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は50文字まで登録可能です。\n", line, "役職");
                    }
                }

                if (url3Column != null)
                {
                    // URLs allow up to 200 characters after trimming quotes.
                    string txt1 = lines[url3Column.Value];
                    txt1 = txt1.Trim('"');

                    if (200 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は200文字まで登録可能です。\n", line, "URL(A)");
                    }
                }

                if (url2Column != null)
                {
                    // Same 200-character rule as URL(A).
                    string txt1 = lines[url2Column.Value];
                    txt1 = txt1.Trim('"');

                    if (200 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は200文字まで登録可能です。\n", line, "URL(B)");
                    }
                }

                if (memo1Column != null)
                {
                    // Memo allows up to 500 characters, the largest limit here.
                    string txt1 = lines[memo1Column.Value];
                    txt1 = txt1.Trim('"');

                    if (500 < txt1.Length)
                    {
                        returnvalue = false;

                        ErrorMessage += string.Format("{0,4}行目：{1}は500文字まで登録可能です。\n", line, "メモ");
                    }
                }
            }


            // False when at least one field in any row failed its check.
            return returnvalue;
        }
    }
}
