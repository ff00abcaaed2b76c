// Stand-in for the outside CSV library Com.StellmanGreene.CSVReader, which no registry serves: only the members FFT calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using FFT;

namespace Com.StellmanGreene.CSVReader
{
    /// <summary>
    /// Reads comma-separated text row by row. Quoted fields may hold delimiters, doubled quotes and line breaks.
    /// </summary>
    public class CSVReader : CsvFileCommon, IDisposable
    {
        private readonly TextReader _reader;

        public CSVReader(string csvContent)
        {
            _reader = new StringReader(csvContent);
        }

        public CSVReader(FileInfo csvFileInfo)
        {
            _reader = new StreamReader(csvFileInfo.FullName);
        }

        /// <summary>
        /// Reads the next row; null at the end of the text.
        /// </summary>
        public List<string> ReadRow()
        {
            if (_reader.Peek() < 0)
            {
                return null;
            }
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            int c;
            while ((c = _reader.Read()) >= 0)
            {
                char ch = (char)c;
                if (quoted)
                {
                    if (ch == Quote && _reader.Peek() == Quote)
                    {
                        field.Append((char)_reader.Read());
                    }
                    else if (ch == Quote)
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(ch);
                    }
                }
                else if (ch == Quote)
                {
                    quoted = true;
                }
                else if (ch == Delimiter)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && _reader.Peek() == '\n')
                    {
                        _reader.Read();
                    }
                    break;
                }
                else
                {
                    field.Append(ch);
                }
            }
            fields.Add(field.ToString());
            return fields;
        }

        /// <summary>
        /// Reads the next row as text; null at the end of the text.
        /// </summary>
        public string[] ReadRowAsStrings()
        {
            List<string> row = ReadRow();
            return row == null ? null : row.ToArray();
        }

        /// <summary>
        /// Reads the remaining rows into a table of text columns, named from the first row when headerRow is set.
        /// </summary>
        public DataTable CreateDataTable(bool headerRow)
        {
            DataTable table = new DataTable();
            List<string> row = ReadRow();
            if (row != null && headerRow)
            {
                foreach (string name in row)
                {
                    table.Columns.Add(name.Trim());
                }
                row = ReadRow();
            }
            for (; row != null; row = ReadRow())
            {
                if (row.Count == 1 && row[0].Length == 0)
                {
                    continue;
                }
                while (table.Columns.Count < row.Count)
                {
                    table.Columns.Add(String.Format("Column{0}", table.Columns.Count + 1));
                }
                table.Rows.Add(row.ToArray());
            }
            return table;
        }

        public static DataTable ReadCSVFile(string fileName, bool headerRow)
        {
            using (CSVReader reader = new CSVReader(new FileInfo(fileName)))
            {
                return reader.CreateDataTable(headerRow);
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
