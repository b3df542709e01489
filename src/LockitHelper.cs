/*
 * Builds and updates the translation spreadsheets ("lockits") by driving Excel through COM, and
 * exports finished translations to a CSV file. GenerateNew writes every current text entry to a
 * fresh workbook; GenerateDelta reads an existing lockit with GetOldText, compares it with the
 * current text from TextFileHelper, and sorts each entry into the Open, Done, Changed or Removed
 * sheet; ImportTranslatedLockit reads a lockit and writes key/translation pairs.
 * CreateLockitWorkbook and PrepTextSheet write the four column headers that GetOldText later
 * requires to recognise a text sheet, so the header strings in both places must stay identical. On
 * every text sheet, row 1 holds the headers and data starts at row 2.
 */
using Microsoft.Office.Interop.Excel;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
#pragma warning disable 1591

namespace Telmetra.StarDynasties.Creator
{
    internal static class LockitHelper
    {
        /// <summary>
        /// One data row read back from a lockit sheet; SheetName records which sheet it came from,
        /// so entries found on "Removed" can be told apart from live ones.
        /// </summary>
        public struct TextRow
        {
            public readonly string Key;
            public readonly string Text;
            public readonly string Translation;
            public readonly string Comments;
            public readonly string SheetName;

            public TextRow(string key, string text, string translation, string comments, string sheetName)
            {
                Key = key;
                Text = text;
                Translation = translation;
                Comments = comments;
                SheetName = sheetName;
            }
        }

        #region Generate New Lockit
        /// <summary>
        /// The {Name} placeholders are filled by the name/value pairs passed to Format when the
        /// cover cell is written, so any placeholder renamed here must also be renamed in both
        /// Format calls.
        /// </summary>
        private const string UnformattedCoverText = 
            "This excel file contains all the text elements that must be translated for Star Dynasties. The file is split into multiple sheets, with the following contents;"
            + "\r\n- Open. This contains the list of text elements for which there is currently no translation. ({NumOpen})"
            + "\r\n- Done. This contains the list of text elements for which you previously entered a translation. ({NumDone})"
            + "\r\n- Changed. This contains the list of text elements for which you previously entered a translation, but for which the original english text has been changed. The translations need to be reviewed. ({NumChanged})"
            + "\r\n- Removed. This contains the list of text elements for which you previously entered a translation, but which are no longer used in the game. ({NumRemoved})"
            + "\r\n\r\nEach sheet has three columns;"
            + "\r\n- The key of the text element. This must remain unchanged."
            + "\r\n- The english text for this element. This must remain unchanged."
            + "\r\n- The translated text for this element. This needs adding in the Open sheet, and double-checking in the Changed sheet."
            + "\r\n- Comments. This is for general use."
            + "\r\n\r\nOther Notes"
            + "\r\n- You are welcome to split the rows in a sheet into multiple sheets as long as you have the colum headers in each sheet"
            + "\r\n- You can use color to highlight rows"
            + "\r\n- Do not rename the Cover sheet, or the column headers"
            + "\r\n- Do not remove any rows from the lockit"
            + "\r\n\r\nTotal Number of Words: {NumWords}";

        /// <summary>
        /// Writes every current entry to the Open sheet of a new workbook, because no translations
        /// exist yet; the cover gives Done, Changed and Removed a count of zero.
        /// </summary>
        public static void GenerateNew(string pathToCoreMod, string pathToConfigDir)
        {
            System.Windows.MessageBox.Show("Please do not use Excel while the lockit is being generated. This will take a couple of minutes.");

            int wordCount;
            var listOfText = TextFileHelper.GetText(pathToCoreMod, pathToConfigDir, out wordCount, true);
            // String.Compare is culture-sensitive, so the key order follows the current culture
            // rather than plain ordinal order.
            listOfText.Sort((t1, t2) => String.Compare(t1.Key, t2.Key));

            Worksheet coverSheet, openSheet, doneSheet, changedSheet, removedSheet;
            CreateLockitWorkbook(OpenExcel(), out coverSheet, out openSheet, out doneSheet, out changedSheet, out removedSheet);
            openSheet.Activate();
            // Data is written at i + 2 because row 1 holds the headers, so entry 0 lands in row 2.
            for (int i = 0; i < listOfText.Count; i++)
            {
                openSheet.Cells[i + 2, 1] = listOfText[i].Key;
                openSheet.Cells[i + 2, 2] = Clean(listOfText[i].Text);
            }

            coverSheet.Activate();
            coverSheet.Cells[1, 1] = UnformattedCoverText.Format("NumOpen", listOfText.Count, "NumDone", 0, "NumChanged", 0, "NumRemoved", 0, "NumWords", wordCount);
            System.Windows.MessageBox.Show("Lockit Generated");
        }

        public static void GenerateDelta(string lockitFilename, string pathToCoreMod, string pathToConfigDir)
        {
            System.Windows.MessageBox.Show("Please do not use Excel while an updated lockit is being generated. This will take a few minutes.");

            List<TextFileHelper.KeyTextPair> newList;
            Dictionary<string, TextFileHelper.KeyTextPair> newKeySet, newTextSet;

            // The current text is gathered before Excel starts, and the old workbook is read and
            // closed before the new one is created, so only the new workbook is left open in this
            // instance.
            int newWordCount = GetNewText(pathToCoreMod, pathToConfigDir, out newList, out newKeySet, out newTextSet);

            Application excel = OpenExcel();
            List<TextRow> oldList = new List<TextRow>();
            Dictionary<string, TextRow> oldKeySet = new Dictionary<string, TextRow>(), oldTextSet = new Dictionary<string, TextRow>();

            GetOldText(excel, lockitFilename, oldList, oldKeySet, oldTextSet);
            Worksheet coverSheet, openSheet, doneSheet, changedSheet, removedSheet;
            CreateLockitWorkbook(excel, out coverSheet, out openSheet, out doneSheet, out changedSheet, out removedSheet);
            
            // Each counter is the next free row on its sheet, and starts at 2 below the header;
            // the number of rows written to a sheet is therefore counter - 2, which the cover text
            // uses.
            int openRow = 2;
            int doneRow = 2;
            int changedRow = 2;
            int removedRow = 2;

            for (int i = 0; i < newList.Count; i++)
            {
                TextRow oldRow;

                // A key match is tried first. If the key is new but its English text equals an old
                // row that has a translation, the entry is treated as renamed and its translation
                // is carried over to Changed. For example, old "UI_OK"/"OK"/"D'accord" and new
                // "UI_CONFIRM"/"OK" give a Changed row keyed "UI_CONFIRM" with "D'accord". If the
                // matching old row has no translation, the entry goes to Open as newly added.
                if (!oldKeySet.TryGetValue(newList[i].Key, out oldRow))
                {
                    // try to match text alone
                    if (oldTextSet.TryGetValue(newList[i].Text, out oldRow) && !String.IsNullOrEmpty(oldRow.Translation))
                        WriteRow(changedSheet, changedRow++, newList[i].Key, newList[i].Text, oldRow.Translation, AddComment(oldRow.Comments, "Key changed from:" + Environment.NewLine + oldRow.Key));
                    else
                        WriteRow(openSheet, openRow++, newList[i].Key, newList[i].Text, null, AddComment(null, "Entry added"));
                }
                else
                {
                    // For the same key with different English text, the old translation is kept
                    // but placed on Changed, with the previous text recorded in the comment so the
                    // translator can compare the two.
                    if (newList[i].Text != oldRow.Text)
                        WriteRow(changedSheet, changedRow++, newList[i].Key, newList[i].Text, oldRow.Translation, AddComment(oldRow.Comments, "Text changed from:" + Environment.NewLine + oldRow.Text));
                    else
                    {
                        // An untranslated row goes back to Open. If it was on Removed before, it
                        // gets an "Entry re-added" note; otherwise its comments are copied
                        // unchanged.
                        if (String.IsNullOrEmpty(oldRow.Translation))
                            WriteRow(openSheet, openRow++, newList[i].Key, newList[i].Text, null, oldRow.SheetName == "Removed" ? AddComment(oldRow.Comments, "Entry re-added") : oldRow.Comments);
                        else
                            WriteRow(doneSheet, doneRow++, newList[i].Key, newList[i].Text, oldRow.Translation, oldRow.Comments);
                    }
                }
            }

            // An old row counts as removed only when neither its key nor its English text exists
            // in the current text. A row that matches by text alone is dropped from the output
            // here, even if it was not carried over by the key-changed branch above.
            for (int i = 0; i < oldList.Count; i++)
            {
                if (!newKeySet.ContainsKey(oldList[i].Key) && !newTextSet.ContainsKey(oldList[i].Text))
                {
                    // Rows that were already on Removed keep their comments as they are, so each
                    // regeneration does not stack another "Entry removed" note on them.
                    if (oldList[i].SheetName == "Removed")
                        WriteRow(removedSheet, removedRow++, oldList[i].Key, oldList[i].Text, oldList[i].Translation, oldList[i].Comments);                        
                    else
                        WriteRow(removedSheet, removedRow++, oldList[i].Key, oldList[i].Text, oldList[i].Translation, AddComment(oldList[i].Comments, "Entry removed"));                        
                }
            }

            coverSheet.Activate();
            coverSheet.Cells[1,1] = UnformattedCoverText.Format("NumOpen", openRow - 2, "NumDone", doneRow - 2, "NumChanged", changedRow - 2, "NumRemoved", removedRow - 2, "NumWords", newWordCount);
            System.Windows.MessageBox.Show("Updated Lockit Generated");
        }

        /// <summary>
        /// Only rows that have a translation and are not on the Removed sheet are exported. Each
        /// translation is also copied to every other key in the game text that has the same English
        /// text, unless that key has its own row in the lockit. For example, if the text "Cancel"
        /// belongs to keys A and B, and only A appears in the lockit with a translation, lines are
        /// written for both A and B with A's translation.
        /// </summary>
        public static void ImportTranslatedLockit(string lockitFilename, string pathToCoreMod, string pathToConfigDir, string csvFilename)
        {
            System.Windows.MessageBox.Show("Please do not use Excel while the lockit is being imported. This will take a few minutes.");

            // The final argument to GetText here is false, while the generate paths pass true, so
            // this map may be built from a different set of entries than the lockit was.
            Dictionary<string, List<string>> textToKeys = GetTextToKeysMap(pathToCoreMod, pathToConfigDir);

            Application excel = OpenExcel();
            List<TextRow> rows = new List<TextRow>();
            Dictionary<string, TextRow> keySet = new Dictionary<string, TextRow>();
            Dictionary<string, TextRow> textSet = new Dictionary<string, TextRow>();
            GetOldText(excel, lockitFilename, rows, keySet, textSet);
            
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Key, Value");

            for (int i = 0; i < rows.Count; i++)
            {
                if (!String.IsNullOrEmpty(rows[i].Translation) && rows[i].SheetName != "Removed")
                {
                    WriteRow(sb, rows[i].Key, rows[i].Translation);
                    List<string> allKeys;
                    if (textToKeys.TryGetValue(rows[i].Text, out allKeys))
                    {
                        for (int j = 0; j < allKeys.Count; j++)
                        {
                            // Skipping keys found in keySet means a key's own lockit row always
                            // supplies its value, and the copy never writes a translation over it.
                            if (allKeys[j] != rows[i].Key && !keySet.ContainsKey(allKeys[j]))
                                WriteRow(sb, allKeys[j], rows[i].Translation);
                        }
                    }
                }
            }
                
            // The file is written as UTF-8 so that translated characters outside ASCII are
            // preserved.
            System.IO.File.WriteAllText(csvFilename, sb.ToString(), Encoding.UTF8);
            System.Windows.MessageBox.Show("CSV generated");
        }

        /// <summary>
        /// Writes one CSV line with the key unquoted and the translation in double quotes, doubling
        /// any embedded quote as CSV requires; He said "hi" becomes "He said ""hi""".
        /// </summary>
        private static void WriteRow(StringBuilder sb, string key, string translation)
        {
            sb.Append(key);
            sb.Append(",\"");
            sb.Append(translation.Replace("\"", "\"\""));
            sb.AppendLine("\"");
        }

        /// <summary>
        /// Starts a new Excel instance from its COM class id, shown maximised so the user can watch
        /// the progress. Each call starts a separate instance, and none is closed in this class.
        /// </summary>
        private static Application OpenExcel()
        {            
            Application excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            excel.Visible = true;
            excel.WindowState = XlWindowState.xlMaximized;
            return excel;
        }

        /// <summary>
        /// The new workbook's active sheet becomes Cover, and each text sheet is added after the
        /// previous one, which gives the tab order Cover, Open, Done, Changed, Removed.
        /// </summary>
        private static void CreateLockitWorkbook(Application excel, out Worksheet coverSheet, out Worksheet openSheet, out Worksheet doneSheet, out Worksheet changedSheet, out Worksheet removedSheet)
        {
            Workbook workbook = excel.Workbooks.Add();
            coverSheet = workbook.ActiveSheet;
            coverSheet.Name = "Cover";
            coverSheet.Columns[1].ColumnWidth = 190;

            openSheet = PrepTextSheet(workbook, "Open", coverSheet);
            doneSheet = PrepTextSheet(workbook, "Done", openSheet);
            changedSheet = PrepTextSheet(workbook, "Changed", doneSheet);
            removedSheet = PrepTextSheet(workbook, "Removed", changedSheet);
        }

        /// <summary>
        /// The second argument of Sheets.Add is the sheet to insert after. The Key and Translated
        /// columns are shaded light green and given borders. The header strings written here are
        /// the exact values that GetOldText checks for.
        /// </summary>
        private static Worksheet PrepTextSheet(Workbook workbook, string name, Worksheet prevSheet)
        {
            Worksheet sheet = workbook.Sheets.Add(System.Type.Missing, prevSheet, Type.Missing, Type.Missing);
            sheet.Name = name;
            sheet.Cells[1, 1] = "Key";
            sheet.Columns[1].ColumnWidth = 35;
            sheet.Columns[1].Interior.Color = ColorTranslator.ToOle(Color.FromArgb(235, 255, 235));
            ApplyGridBorder(sheet.Columns[1].Borders);
            sheet.Cells[1, 2] = "Text";
            sheet.Columns[2].ColumnWidth = 75;
            sheet.Columns[2].WrapText = true;
            sheet.Cells[1, 3] = "Translated";
            sheet.Columns[3].ColumnWidth = 75;
            sheet.Columns[3].WrapText = true;
            sheet.Columns[3].Interior.Color = ColorTranslator.ToOle(Color.FromArgb(235, 255, 235));
            ApplyGridBorder(sheet.Columns[3].Borders);
            sheet.Cells[1, 4] = "Comments";
            sheet.Columns[4].ColumnWidth = 75;
            sheet.Columns[4].WrapText = true;
            sheet.Cells[1, 1].EntireRow.Font.Bold = true;
            return sheet;
        }

        /// <summary>
        /// Gives the borders a light grey continuous line of thin weight.
        /// </summary>
        private static void ApplyGridBorder(Borders border)
        {
            border.LineStyle = XlLineStyle.xlContinuous;
            border.Weight = 2.0; // 2 corresponds to xlThin
            border.Color = ColorTranslator.ToOle(Color.FromArgb(217, 217, 217));
        }

        /// <summary>
        /// A value starting with "=" would be read by Excel as a formula. A leading apostrophe
        /// makes Excel store it as literal text, so "=5" is written as "'=5" and displays as =5.
        /// </summary>
        private static string Clean(string text)
        {
            if (text.StartsWith("="))
                return "'" + text;
            else
                return text;
        }
        #endregion

        #region Generic Helpers

        /// <summary>
        /// Does the same gathering and sorting as GenerateNew and also builds lookups by key and by
        /// text. Assigning through the indexer means a repeated key or text keeps the last entry in
        /// sorted order instead of throwing.
        /// </summary>
        private static int GetNewText(string pathToCoreMod, string pathToConfigDir, out List<TextFileHelper.KeyTextPair> newList, out Dictionary<string, TextFileHelper.KeyTextPair> newKeySet, out Dictionary<string, TextFileHelper.KeyTextPair> newTextSet)
        {
            int wordCount;
            newList = TextFileHelper.GetText(pathToCoreMod, pathToConfigDir, out wordCount, true);
            newList.Sort((t1, t2) => String.Compare(t1.Key, t2.Key));
            newKeySet = new Dictionary<string, TextFileHelper.KeyTextPair>();
            newTextSet = new Dictionary<string, TextFileHelper.KeyTextPair>();
            for (int i = 0; i < newList.Count; i++)
            {
                newKeySet[newList[i].Key] = newList[i];
                newTextSet[newList[i].Text] = newList[i];
            }
            return wordCount;
        }

        /// <summary>
        /// Groups every key by its English text. Each list keeps the order in which GetText
        /// returned the keys, and a text used once maps to a one-element list.
        /// </summary>
        private static Dictionary<string, List<string>> GetTextToKeysMap(string pathToCoreMod, string pathToConfigDir)
        {
            int wordCount;
            var listOfText = TextFileHelper.GetText(pathToCoreMod, pathToConfigDir, out wordCount, false);

            Dictionary<string, List<string>> textToKeys = new Dictionary<string, List<string>>();

            for (int i = 0; i < listOfText.Count; i++)
            {
                List<string> list;

                if (!textToKeys.TryGetValue(listOfText[i].Text, out list))
                {
                    list = new List<string>();
                    textToKeys[listOfText[i].Text] = list;
                }

                list.Add(listOfText[i].Key);
            }

            return textToKeys;
        }

        /// <summary>
        /// Fills the caller's list and lookups with every data row from every recognised sheet,
        /// across however many sheets the user has split the rows into. The two dictionaries are
        /// assigned by indexer, so the last row read wins for a repeated key or text.
        /// </summary>
        private static void GetOldText(Application excel, string lockitFilename, List<TextRow> rowList, Dictionary<string, TextRow> rowKeySet, Dictionary<string, TextRow> rowTextSet)
        {
            Workbook wb = excel.Workbooks.Open(lockitFilename);
            // Sheet indexes in Excel COM start at 1, not 0.
            for (int i = 1; i <= wb.Sheets.Count; i++)
            {
                Worksheet sheet = wb.Sheets[i];
                // A sheet is read only when its first four header cells match exactly; renamed
                // headers or extra sheets are silently ignored.
                if (sheet.Name != "Cover" && sheet.Cells[1, 1].Value == "Key" && sheet.Cells[1, 2].Value == "Text" && sheet.Cells[1, 3].Value == "Translated" && sheet.Cells[1, 4].Value == "Comments")
                {
                    int row = 2;
                    while (true)
                    {
                        // Reading stops at the first row whose key cell is empty or not a string,
                        // so rows below a gap are not read.
                        string key = sheet.Cells[row, 1].Value as string;
                        if (String.IsNullOrEmpty(key))
                            break;
            
                        // Non-string cell values, such as numbers, are converted with ToString,
                        // and a missing English text becomes an empty string rather than null.
                        string text = (sheet.Cells[row, 2].Value == null) ? "" : sheet.Cells[row, 2].Value.ToString();
                        var translationObj = sheet.Cells[row, 3].Value;
                        string translation = (translationObj == null) ? null : translationObj.ToString();

                        if (!String.IsNullOrEmpty(translation) && String.IsNullOrEmpty(translation.Trim()) && !String.IsNullOrEmpty(text) && !String.IsNullOrEmpty(text.Trim())) // Excel 2013 is having the problem that an empty cell shows as a single space character
                            translation = null;

                        var commentsObj = sheet.Cells[row, 4].Value;
                        string comments = (commentsObj == null) ? null : commentsObj.ToString();


                        var rowData = new TextRow(key, text, translation, comments, sheet.Name);
                        rowList.Add(rowData);
                        rowKeySet[rowData.Key] = rowData;
                        rowTextSet[rowData.Text] = rowData;
                        
                        row++;
                    }                   
                }
            }
            // The workbook is closed without saving, so the source lockit on disk is left
            // unchanged.
            wb.Close(false);
        }

        /// <summary>
        /// Empty translations and comments are not written, which leaves those cells blank instead
        /// of holding an empty string.
        /// </summary>
        private static void WriteRow(Worksheet worksheet, int row, string key, string text, string translation, string comments)
        {
            worksheet.Cells[row, 1] = key;
            worksheet.Cells[row, 2] = Clean(text);
            if (!String.IsNullOrEmpty(translation))
                worksheet.Cells[row, 3] = Clean(translation);
            if (!String.IsNullOrEmpty(comments))
                worksheet.Cells[row, 4] = Clean(comments);
        }

        /// <summary>
        /// Puts the new note first, stamped with today's local short date, followed by a blank line
        /// and the older comments, so the newest note is always on top. With previous comments
        /// "Check tone", the result is "&lt;date&gt; - Entry removed", a blank line, then "Check
        /// tone".
        /// </summary>
        private static string AddComment(string prevComments, string comment)
        {
            return DateTime.Now.ToShortDateString() + " - " + comment +
            (String.IsNullOrEmpty(prevComments) ? "" : Environment.NewLine + Environment.NewLine + prevComments);
        }
        #endregion
    }
}
