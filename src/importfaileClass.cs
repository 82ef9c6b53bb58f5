/*
 * Reads a comma-separated contact export, finds each column by its exact header label, and turns
 * one data row per call into a multipart form, attaching a matching card image when one exists.
 * ExcelClass must run first: it loads every line into excelLineArray and tries Shift_JIS then
 * UTF-8 with plain labels, then both encodings with double-quoted labels, stopping at the first
 * attempt that finds both name columns. Which label style matched, plus the directory type and id,
 * are kept in static fields that every instance shares. Each GetBizCardDataList call re-matches
 * the header, splits the row at adddirectory_count (starting at 1, past the header) and advances
 * that counter, so repeated calls walk the rows in order. LoadSetting decodes a settings file and
 * deserializes it through a binder that allows only a fixed set of types.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Microsoft.VisualBasic;

using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace WindowsFormsApplication3
{
    /// <summary>
    /// Holds one loaded file and a row cursor; the header-style and directory fields are static, so
    /// a second instance's ExcelClass overwrites what the first one set.
    /// </summary>
    class importfaileClass
    {
        /// <summary>
        /// Index into excelLineArray of the next row to send; it starts at 1 because index 0 is the
        /// header line and is raised only after a form is fully built.
        /// </summary>
        int adddirectory_count = 1;
        string excelPath;
        /// <summary>
        /// Directory holding card images, set by ExcelClass to the CSV's own folder plus "\img".
        /// </summary>
        string imagePath;
        /// <summary>
        /// Static, so the id sent with every form is the one from the most recent ExcelClass call
        /// on any instance.
        /// </summary>
        private static string _commonId;
        private static string _directorytype;
        /// <summary>
        /// Either "getHeader" or "getQuotedHeader", telling GetBizCardDataList which label matcher
        /// to rerun; it stays null or keeps an earlier import's value when no attempt succeeds.
        /// </summary>
        private static string _filetype;
        /// <summary>
        /// Count of lines read including the header, so the number of data rows is lastRow minus 1.
        /// </summary>
        internal int lastRow;
        /// <summary>
        /// Number of comma-separated pieces in the first line; it bounds the header loops and is
        /// passed to SplitRow as the expected field count.
        /// </summary>
        int lastColumn;
        /// <summary>
        /// Each nullable index stays null when its label is absent, and the matching form field is
        /// then left out of the form entirely.
        /// </summary>
        int? companyNameColumn;
        int? companyNameKanaColumn;
        int? companyPhoneNumber;
        int? departmentNameColumn;
        int? positionColumn;
        int? nameseiColumn;
        int? nameseiyomiColumn;
        int? namemaiColumn;
        int? namemaiyomiColumn;
        int? phoneNumber1Column;
        int? phoneNumber2Column;
        int? phoneNumber4Column;
        int? faxNoColumn;
        int? email1Column;
        int? email2Column;

        /// <summary>
        /// URL(B) is mapped to url2Column and URL(A) to url3Column, so the form fields url2 and
        /// url3 follow that crossed mapping.
        /// </summary>
        int? url2Column;
        int? url3Column;

        int? companyZipCodeColumn;
        int? companyAddress1Column1;
        int? companyAddress1Column2;
        int? companyAddress1Column3;
        int? companyAddress2Column;
        int? departmentZipCodeColumn;
        int? departmentAddress1Column1;
        int? departmentAddress1Column2;
        int? departmentAddress1Column3;
        int? departmentAddress2Column;
        int? memo1Column;

        /// <summary>
        /// When non-empty, this text is appended on a new line after the timestamp in the memo1
        /// field.
        /// </summary>
        internal string memocomment;

        /// <summary>
        /// Raw lines as read, one string per entry; csvopen_check only appends, so ExcelClass
        /// replaces the list before each retry.
        /// </summary>
        System.Collections.ArrayList excelLineArray = new System.Collections.ArrayList();
        PACASettings settings = new PACASettings();
        /// <summary>
        /// Used by LoadSetting to reinterpret settings bytes stored in the older format.
        /// </summary>
        System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("Shift_JIS");

        /// <summary>
        /// Must be called before GetBizCardDataList; success means both the family-name and
        /// given-name columns were found, and the first attempt that finds them ends the search.
        /// </summary>
        public void ExcelClass(string excelPath, string commonId,string adddirectorytype)
        {
            _commonId = commonId;
            _directorytype = adddirectorytype;
            this.excelPath = excelPath;
            // Cuts the path at its last separator, e.g. "C:\data\list.csv" gives "C:\data\img"; a
            // path with no separator makes LastIndexOf return -1 and Substring throw.
            imagePath = excelPath.Substring(0, excelPath.LastIndexOf(Path.DirectorySeparatorChar)) + @"\img";

            csvopen_check("Shift_JIS");
            getHeader();
            if (nameseiColumn.HasValue && namemaiColumn.HasValue)
            {
                _filetype = "getHeader";
                return;
            }


            // Without this reset the second read would append to the first, doubling lastRow;
            // column fields are not cleared, so any index found by an earlier attempt stays set.
            excelLineArray = new System.Collections.ArrayList();
            csvopen_check("UTF8");
            getHeader();
            if (nameseiColumn.HasValue && namemaiColumn.HasValue)
            {
                _filetype = "getHeader";
                return;
            }

            // When header cells are wrapped in double quotes, splitting on commas keeps the
            // quotes, so these attempts match the labels with their quotes included.
            excelLineArray = new System.Collections.ArrayList();
            csvopen_check("Shift_JIS");
            getQuotedHeader();
            if (nameseiColumn.HasValue && namemaiColumn.HasValue)
            {
                _filetype = "getQuotedHeader";
                return;
            }

            excelLineArray = new System.Collections.ArrayList();
            csvopen_check("UTF8");
            getQuotedHeader();
            if (nameseiColumn.HasValue && namemaiColumn.HasValue)
            {
                // If this last attempt also fails, _filetype is left as it was and the name
                // columns may still be null.
                _filetype = "getQuotedHeader";
            }
        }

        /// <summary>
        /// Any value other than "UTF8" selects Shift_JIS; ReadLine returns each line unparsed, so
        /// quoting and field splitting are left to the header matchers and SplitRow.
        /// </summary>
        private void csvopen_check(string Encoding_type)
        {
            TextFieldParser myparser;
            if (Encoding_type != "UTF8")
            {
                myparser = new TextFieldParser(excelPath, System.Text.Encoding.GetEncoding("Shift_JIS"));
            }
            else
                myparser = new TextFieldParser(excelPath, System.Text.Encoding.UTF8);

            myparser.TextFieldType = FieldType.Delimited;
            myparser.SetDelimiters(",");
            while (!myparser.EndOfData)
            {
                excelLineArray.Add(myparser.ReadLine());
            }

            lastRow = excelLineArray.Count;
            // An empty file makes excelLineArray[0] throw; the count comes from a plain comma
            // split, so a comma inside a quoted header cell adds an extra column.
            lastColumn = excelLineArray[0].ToString().Split(',').Length;
            myparser.Dispose();
            myparser.Close();

        }

        /// <summary>
        /// Compares each unquoted header cell with fixed labels and stores its index; unmatched
        /// cells are ignored, and when a label repeats, the later column wins because it is
        /// assigned last.
        /// </summary>
        private void getHeader()
        {
            string[] headers = excelLineArray[0].ToString().Split(',');

            // headers and lastColumn come from the same split of the same line, so i never runs
            // past the array.
            for (int i = 0; i <= lastColumn - 1; i++)
            {
                switch (headers[i])
                {
                    case "氏名（姓）":
                        nameseiColumn = i;
                        break;
                    case "氏名（名）":
                        namemaiColumn = i;
                        break;
                    case "氏名読み(姓)":
                        nameseiyomiColumn = i;
                        break;
                    case "氏名読み(名)":
                        namemaiyomiColumn = i;
                        break;
                    case "TEL(A)":
                        phoneNumber1Column = i;
                        break;
                    case "携帯(B)":
                        phoneNumber2Column = i;
                        break;
                    case "携帯(A)":
                        phoneNumber4Column = i;
                        break;
                    case "FAX(A)":
                        faxNoColumn = i;
                        break;
                    case "電子メール(A)":
                        email1Column = i;
                        break;
                    case "電子メール(B)":
                        email2Column = i;
                        break;
                    case "社名":
                        companyNameColumn = i;
                        break;
                    case "社名読み":
                        companyNameKanaColumn = i;
                        break;
                    case "TEL(B)":
                        companyPhoneNumber = i;
                        break;

                    case "〒(A)":
                        companyZipCodeColumn = i;
                        break;
                    case "住所(A)(都道府県)":
                        companyAddress1Column1 = i;
                        break;
                    case "住所(A)(市区町村)":
                        companyAddress1Column2 = i;
                        break;
                    case "住所(A)(番地)":
                        companyAddress1Column3 = i;
                        break;
                    case "住所2(A)(ビル名等)":
                        companyAddress2Column = i;
                        break;
                    case "所属":
                        departmentNameColumn = i;
                        break;
                    case "〒(B)":
                        departmentZipCodeColumn = i;
                        break;
                    case "住所(B)(都道府県)":
                        departmentAddress1Column1 = i;
                        break;
                    case "住所(B)(市区町村)":
                        departmentAddress1Column2 = i;
                        break;
                    case "住所(B)(番地)":
                        departmentAddress1Column3 = i;
                        break;
                    case "住所2(B)(ビル名等)":
                        departmentAddress2Column = i;
                        break;
                    case "役職":
                        positionColumn = i;
                        break;
                    case "URL(A)":
                        url3Column = i;
                        break;
                    case "URL(B)":
                        url2Column = i;
                        break;
                    case "メモ":
                        memo1Column = i;
                        break;
                }
            }
        }

        /// <summary>
        /// Same label-to-field mapping as getHeader, but each label includes its surrounding double
        /// quotes, so only cells quoted as a whole match.
        /// </summary>
        private void getQuotedHeader()
        {
            String[] headers = excelLineArray[0].ToString().Split(',');

            for (int i = 0; i <= lastColumn - 1; i++)
            {
                switch (headers[i])
                {
                    case "\"氏名（姓）\"":
                        nameseiColumn = i;
                        break;
                    case "\"氏名（名）\"":
                        namemaiColumn = i;
                        break;
                    case "\"氏名読み(姓)\"":
                        nameseiyomiColumn = i;
                        break;
                    case "\"氏名読み(名)\"":
                        namemaiyomiColumn = i;
                        break;
                    case "\"TEL(A)\"":
                        phoneNumber1Column = i;
                        break;
                    case "\"携帯(B)\"":
                        phoneNumber2Column = i;
                        break;
                    case "\"携帯(A)\"":
                        phoneNumber4Column = i;
                        break;
                    case "\"FAX(A)\"":
                        faxNoColumn = i;
                        break;
                    case "\"電子メール(A)\"":
                        email1Column = i;
                        break;
                    case "\"電子メール(B)\"":
                        email2Column = i;
                        break;
                    case "\"社名\"":
                        companyNameColumn = i;
                        break;
                    case "\"社名読み\"":
                        companyNameKanaColumn = i;
                        break;
                    case "\"TEL(B)\"":
                        companyPhoneNumber = i;
                        break;

                    case "\"〒(A)\"":
                        companyZipCodeColumn = i;
                        break;
                    case "\"住所(A)(都道府県)\"":
                        companyAddress1Column1 = i;
                        break;
                    case "\"住所(A)(市区町村)\"":
                        companyAddress1Column2 = i;
                        break;
                    case "\"住所(A)(番地)\"":
                        companyAddress1Column3 = i;
                        break;
                    case "\"住所2(A)(ビル名等)\"":
                        companyAddress2Column = i;
                        break;
                    case "\"所属\"":
                        departmentNameColumn = i;
                        break;
                    case "\"〒(B)\"":
                        departmentZipCodeColumn = i;
                        break;
                    case "\"住所(B)(都道府県)\"":
                        departmentAddress1Column1 = i;
                        break;
                    case "\"住所(B)(市区町村)\"":
                        departmentAddress1Column2 = i;
                        break;
                    case "\"住所(B)(番地)\"":
                        departmentAddress1Column3 = i;
                        break;
                    case "\"住所2(B)(ビル名等)\"":
                        departmentAddress2Column = i;
                        break;
                    case "\"役職\"":
                        positionColumn = i;
                        break;
                    case "\"URL(A)\"":
                        url3Column = i;
                        break;
                    case "\"URL(B)\"":
                        url2Column = i;
                        break;
                    case "\"メモ\"":
                        memo1Column = i;
                        break;

                }

            }
        }

        /// <summary>
        /// Path of the image attached to the latest row that had one; a row without an image does
        /// not clear it, so it then still holds the previous row's path.
        /// </summary>
        public string BizCardFilePath { get; set; }
        /// <summary>
        /// Builds the form for the row at adddirectory_count, adding only the fields whose columns
        /// were found, and leaves the cursor on the next row.
        /// </summary>
        public MultipartFormDataContent GetBizCardDataList(string importPath,string servertype)
        {
            if(_filetype!="getQuotedHeader")
                getHeader();
            else
                getQuotedHeader();

            MultipartFormDataContent MyMultipartFormData = new MultipartFormDataContent();
       
            MyMultipartFormData.Add(new StringContent(_directorytype), @"directoryType");

            // Only a cloud server with a personal directory sends the id as
            // personalDirectoryNameId; every other combination sends it as commonDirectoryNameId.
            if (servertype == "cloud" && _directorytype == "personal")
            {
                MyMultipartFormData.Add(new StringContent(_commonId), "personalDirectoryNameId");
            }
            else
            {
                MyMultipartFormData.Add(new StringContent(_commonId), "commonDirectoryNameId"); //共有ディレクトリID
            }
                
                
            // After the last data row the index passes the end of the ArrayList, and this indexer
            // throws ArgumentOutOfRangeException.
            string[] data = CsvCheckerClass.SplitRow(excelLineArray[adddirectory_count].ToString(), lastColumn);


            string name = "";
            string nameKana = "";

            // Both parts are needed: a family part "Family" and a given part "Given" give "Family
            // Given", with surrounding double quotes removed from each part.
            if (nameseiColumn != null && namemaiColumn != null)
            {
                name = data[nameseiColumn.Value].Trim('"');
                name += " ";                            // 氏名 姓名間に半角スペースを挿入する
                name += data[namemaiColumn.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(name), @"name");
            }

            string temp = "";
            // Either reading column alone is enough; with only the family reading, the result
            // keeps a trailing separator space.
            if (nameseiyomiColumn != null || namemaiyomiColumn != null)
            {
                if(nameseiyomiColumn != null)
                {
                    temp += data[nameseiyomiColumn.Value].Trim('"');
                    temp += " ";                            // 氏名 姓名間に半角スペースを挿入する
                }

                if (namemaiyomiColumn != null)
                {
                    temp += data[namemaiyomiColumn.Value].Trim('"');
                }
                // Wide conversion under the Japanese locale id 1041 applies to the whole string,
                // separator included.
                nameKana = Strings.StrConv(temp, VbStrConv.Wide, 1041);//氏名（ふりがな）
                MyMultipartFormData.Add(new StringContent(nameKana), @"nameKana");
            }


            if (phoneNumber1Column != null)
            {
                // Every character except digits and # * + , ; - is removed, e.g. "(03) 1234-5678"
                // becomes "031234-5678", so quotes vanish without a Trim.
                var phoneNumber1 = new Regex("[^0-9#*+,;\\-]").Replace(data[phoneNumber1Column.Value], @"");
                MyMultipartFormData.Add(new StringContent(phoneNumber1), @"phoneNumber1");
            }

            if (phoneNumber2Column != null)
            {
                var phoneNumber2 = new Regex("[^0-9#*+,;\\-]").Replace(data[phoneNumber2Column.Value], @"");
                MyMultipartFormData.Add(new StringContent(phoneNumber2), @"phoneNumber2");
            }

            if (phoneNumber4Column != null)
            {
                var phoneNumber4 = new Regex("[^0-9#*+,;\\-]").Replace(data[phoneNumber4Column.Value], @"");
                MyMultipartFormData.Add(new StringContent(phoneNumber4), @"phoneNumber4");
            }

            if (faxNoColumn != null)
            {
                // This pattern has no '+', so for fax a leading "+81" loses its plus sign; the
                // company phone below is filtered the same way.
                var faxNo = new Regex("[^0-9#*,;\\-]").Replace(data[faxNoColumn.Value], @"");
                MyMultipartFormData.Add(new StringContent(faxNo), @"faxNo");
            }

            if (email1Column != null)
            {
                var email1 = data[email1Column.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(email1), @"email1");
            }

            if (email2Column != null)
            {
                var email2 = data[email2Column.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(email2), @"email2");
            }

            string companyName = "";
            if (companyNameColumn != null)
            {
                companyName = data[companyNameColumn.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(companyName), @"companyName");
            }
            if (companyNameKanaColumn != null)
            {
                var companyNameKana = Strings.StrConv(data[companyNameKanaColumn.Value].Trim('"'), VbStrConv.Wide, 1041);
                MyMultipartFormData.Add(new StringContent(companyNameKana), @"companyNameKana");
            }

            if (companyPhoneNumber != null)
            {
                var companyTel = new Regex("[^0-9#*,;\\-]").Replace(data[companyPhoneNumber.Value], @"");
                MyMultipartFormData.Add(new StringContent(companyTel), @"companyPhoneNumber");
            }

            if (departmentNameColumn != null)
            {
                var departmentName = data[departmentNameColumn.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(departmentName), @"departmentName");
            }

            if (positionColumn != null)
            {
                var position = data[positionColumn.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(position), @"position");
            }

            if (companyZipCodeColumn != null)
            {
                var companyZipCode = data[companyZipCodeColumn.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(companyZipCode), @"companyZipCode");
            }

            // The three parts are joined with no separator in column order 1, 2, 3, e.g. "X", "Y",
            // "Z" give "XYZ"; parts whose columns are missing are skipped.
            string companyAddress1 = "";
            if (companyAddress1Column1 != null || companyAddress1Column2 != null || companyAddress1Column3 != null)
            {
                if (companyAddress1Column1 != null)
                    companyAddress1 += data[companyAddress1Column1.Value].Trim('"');

                if (companyAddress1Column2 != null)
                    companyAddress1 += data[companyAddress1Column2.Value].Trim('"');

                if (companyAddress1Column3 != null)
                    companyAddress1 += data[companyAddress1Column3.Value].Trim('"');

                MyMultipartFormData.Add(new StringContent(companyAddress1), @"companyAddress1");
            }

            if (companyAddress2Column != null)
            {
                var companyAddress2 = data[companyAddress2Column.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(companyAddress2), @"companyAddress2");
            }

            if (departmentZipCodeColumn != null)
            {
                var departmentZipCode = data[departmentZipCodeColumn.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(departmentZipCode), @"departmentZipCode");
            }

            // Built like companyAddress1: whichever of the three columns exist are joined without
            // separators.
            if (departmentAddress1Column1 != null || departmentAddress1Column2 != null || departmentAddress1Column3 != null)
            {
                string departmentAddress1 = "";
                if (departmentAddress1Column1 != null)
                    departmentAddress1 += data[departmentAddress1Column1.Value].Trim('"');

                if (departmentAddress1Column2 != null)
                    departmentAddress1 += data[departmentAddress1Column2.Value].Trim('"');

                if (departmentAddress1Column3 != null)
                    departmentAddress1 += data[departmentAddress1Column3.Value].Trim('"');

                MyMultipartFormData.Add(new StringContent(departmentAddress1), @"departmentAddress1");

            }

            if (departmentAddress2Column != null)
            {
                var departmentAddress2 = data[departmentAddress2Column.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(departmentAddress2), @"departmentAddress2");
            }

            // memo1 is sent on every row: the current local time in the culture's full date/time
            // pattern "F", followed by "\n" and memocomment when memocomment is non-empty.
            DateTime dt = DateTime.Now;

            if (string.IsNullOrEmpty(memocomment))
            {
                MyMultipartFormData.Add(new StringContent(dt.ToString("F")), @"memo1");
            }
            else
            {
                MyMultipartFormData.Add(new StringContent(string.Format("{0}\n{1}",dt.ToString("F"), memocomment)), @"memo1");
            }


            if (url3Column != null)
            {
                var url3 = data[url3Column.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(url3), @"url3");
            }

            if (url2Column != null)
            {
                var url2 = data[url2Column.Value].Trim('"');
                MyMultipartFormData.Add(new StringContent(url2), @"url2");
            }

            var imageFile = imagePath + @"\" + name + @"@" + companyName + @".jpg";
            
            var imageFileName = Path.GetFileName(imageFile);

            var imageFile1 =  name.Replace(" ", "");
            var imageFile2 = imagePath + @"\" + imageFile1 + @"@" + companyName + @".jpg";
            

            // At most one image is attached, and none when neither file exists, in which case the
            // form has no bigImage part.
            if (File.Exists(imageFile))
            {
                BizCardFilePath = imageFile;
                // The open file stream belongs to the StreamContent and is closed when the
                // multipart content that holds it is disposed.
                StreamContent MyStreamContent = new StreamContent(File.OpenRead(imageFile));
                MyStreamContent.Headers.Add("Content-Type", "application/octet-stream");
                // The header value is turned into UTF-8 bytes and each byte becomes one char, so a
                // non-ASCII filename travels as its raw UTF-8 byte sequence; a character that
                // takes three bytes becomes three chars.
                var contentdispositionvalue = @"form-data; name=""bigImage""; filename=""" + imageFileName + @"""";
                Byte[] bytes = Encoding.UTF8.GetBytes(contentdispositionvalue);
                contentdispositionvalue = "";
                for (var ix = 0; ix < bytes.Length; ++ix)
                { 
                    contentdispositionvalue += (char)bytes[ix];
                }
                MyStreamContent.Headers.Add("Content-Disposition", contentdispositionvalue);
                MyMultipartFormData.Add(MyStreamContent, @"bigImage", imageFileName);
            }
            else if (File.Exists(imageFile2))
            {

                
                // Same attachment steps as above, applied to the space-free file name.
                BizCardFilePath = imageFile2;
                var imageFileName1 = Path.GetFileName(imageFile2);
                StreamContent MyStreamContent1 = new StreamContent(File.OpenRead(imageFile2));
                MyStreamContent1.Headers.Add("Content-Type", "application/octet-stream");
                var contentdispositionvalue = @"form-data; name=""bigImage""; filename=""" + imageFileName1 + @"""";
                Byte[] bytes = Encoding.UTF8.GetBytes(contentdispositionvalue);
                contentdispositionvalue = "";
                for (var ix = 0; ix < bytes.Length; ++ix)
                {
                    contentdispositionvalue += (char)bytes[ix];
                }
                MyStreamContent1.Headers.Add("Content-Disposition", contentdispositionvalue);
                MyMultipartFormData.Add(MyStreamContent1, @"bigImage", imageFileName1);
            }

            // An exception earlier in this method skips this step, so the next call tries the same
            // row again.
            adddirectory_count++;
            return MyMultipartFormData;
        }

        /// <summary>
        /// Reads the settings file at AppConstants.ApplicationPropertyPath, decodes it, and
        /// replaces settings with the deserialized object; a file shorter than six bytes throws at
        /// the byteLoad[5] check.
        /// </summary>
        private void LoadSetting()
        {
            // 上記パスに存在するバイナリファイルから
            //  設定情報を取得します
            byte[] byteLoad = File.ReadAllBytes(AppConstants.ApplicationPropertyPath);
            // The XOR works in place, so the format check that follows reads decoded bytes;
            // applying the same loop twice restores the original bytes.
            for (int i = 0; i < byteLoad.Length; i++)
            {
                byteLoad[i] ^= 0x35; /* キー0x35で復号 */
            }

            // 以前の形式（UTF-8 の文字列として Shift_JIS で保存）では、ヘッダーの 0xFF が '?' になっている
            MemoryStream memoryStream = new MemoryStream(byteLoad[5] == 0xFF ? byteLoad : Encoding.UTF8.GetBytes(sjisEnc.GetString(byteLoad)));
            BinaryFormatter formatter = new BinaryFormatter();
            // Every type named in the stream is resolved through SettingsBinder, so any type it
            // rejects stops Deserialize with an exception.
            formatter.Binder = new SettingsBinder();
            // Throws InvalidCastException if the root object is not a PACASettings.
            settings = (PACASettings)formatter.Deserialize(memoryStream);
            memoryStream.Dispose();
            memoryStream.Close();
        }

        /// <summary>
        /// Allows only types from the assembly that holds PACASettings, or from the core library in
        /// the System or System.Collections.Generic namespaces.
        /// </summary>
        private sealed class SettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is false, so a name that cannot be resolved yields null and falls
                // through to the exception below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                // Delegate types are rejected before the assembly checks, so a delegate is refused
                // even when it lives in an allowed assembly.
                if (type != null && !typeof(Delegate).IsAssignableFrom(type))
                {
                    if (type.Assembly == typeof(PACASettings).Assembly)
                        return type;
                    if (type.Assembly == typeof(object).Assembly &&
                        (type.Namespace == "System" || type.Namespace == "System.Collections.Generic"))
                        return type;
                }
                // Any type not accepted above ends deserialization here, and the message carries
                // the rejected type name.
                throw new SerializationException("許可されていない型です: " + typeName);
            }
        }

    }
}
