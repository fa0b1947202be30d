// Stand-in for the DexportDBF COM component (its DbfWriter interface and MyDBFClass coclass), which
// 007's ExportDBF uses to write report tables as dBase files. It writes a plain dBase III file in
// windows-1251, marked with the code-page byte 201 that ExportDBF expects. Memo fields are kept as
// text fields of 254 characters, so no .dbt file is written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DexportDBF
{
    /// <summary>
    /// Запись таблицы DBF: поля, затем строки
    /// </summary>
    public interface DbfWriter
    {
        void Init(string fileName);
        void AddField(string name, string type);
        void CreateTable();
        void AddRow();
        void SetFieldValue(string name, string value);
        void SaveRow();
        void EndSave();
        void Destroy();
    }

    /// <summary>
    /// Запись таблицы в файл dBase III
    /// </summary>
    public class MyDBFClass : DbfWriter
    {
        private class Field
        {
            public string Name;
            public char Type;
            public int Length;
            public int Decimals;
        }

        private static readonly Encoding encoding = Encoding.GetEncoding(1251);
        private string fileName;
        private readonly List<Field> fields = new List<Field>();
        private readonly List<string[]> rows = new List<string[]>();
        private string[] current;

        public void Init(string fileName)
        {
            this.fileName = fileName;
            fields.Clear();
            rows.Clear();
        }

        /// <summary>
        /// type: Int, Char(n), Memo, Currency, Logical, DateTime
        /// </summary>
        public void AddField(string name, string type)
        {
            Field f = new Field();
            f.Name = name.Length > 10 ? name.Substring(0, 10) : name;
            string t = (type ?? "").Trim().ToUpperInvariant();
            if (t.StartsWith("CHAR"))
            {
                f.Type = 'C';
                f.Length = Math.Max(1, Math.Min(254, int.Parse(t.Substring(t.IndexOf('(') + 1).TrimEnd(')'))));
            }
            else if (t == "INT") { f.Type = 'N'; f.Length = 11; }
            else if (t == "CURRENCY") { f.Type = 'N'; f.Length = 20; f.Decimals = 4; }
            else if (t == "LOGICAL") { f.Type = 'L'; f.Length = 1; }
            else if (t == "DATETIME") { f.Type = 'D'; f.Length = 8; }
            else { f.Type = 'C'; f.Length = 254; }
            fields.Add(f);
        }

        public void CreateTable()
        {
            current = null;
        }

        public void AddRow()
        {
            current = new string[fields.Count];
        }

        public void SetFieldValue(string name, string value)
        {
            string shortName = name.Length > 10 ? name.Substring(0, 10) : name;
            int i = fields.FindIndex(f => string.Equals(f.Name, shortName, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                throw new ArgumentException("Нет поля " + name, "name");
            current[i] = value;
        }

        public void SaveRow()
        {
            rows.Add(current);
            current = null;
        }

        public void EndSave()
        {
            int recordLength = 1;
            foreach (Field f in fields)
                recordLength += f.Length;
            int headerLength = 32 + 32 * fields.Count + 1;

            using (BinaryWriter w = new BinaryWriter(File.Create(fileName)))
            {
                DateTime now = DateTime.Now;
                w.Write((byte)0x03);
                w.Write((byte)(now.Year - 1900));
                w.Write((byte)now.Month);
                w.Write((byte)now.Day);
                w.Write(rows.Count);
                w.Write((short)headerLength);
                w.Write((short)recordLength);
                w.Write(new byte[17]);
                w.Write((byte)201);
                w.Write(new byte[2]);
                foreach (Field f in fields)
                {
                    byte[] name = new byte[11];
                    Encoding.ASCII.GetBytes(f.Name.ToUpperInvariant(), 0, f.Name.Length, name, 0);
                    w.Write(name);
                    w.Write((byte)f.Type);
                    w.Write(new byte[4]);
                    w.Write((byte)f.Length);
                    w.Write((byte)f.Decimals);
                    w.Write(new byte[14]);
                }
                w.Write((byte)0x0D);
                foreach (string[] row in rows)
                {
                    w.Write((byte)' ');
                    for (int i = 0; i < fields.Count; i++)
                        w.Write(Format(fields[i], row[i] ?? ""));
                }
                w.Write((byte)0x1A);
            }
        }

        public void Destroy()
        {
            fields.Clear();
            rows.Clear();
            current = null;
        }

        private static byte[] Format(Field f, string value)
        {
            string text;
            switch (f.Type)
            {
                case 'N':
                    decimal d;
                    text = decimal.TryParse(value.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out d)
                        ? d.ToString("F" + f.Decimals, CultureInfo.InvariantCulture).PadLeft(f.Length)
                        : new string(' ', f.Length);
                    break;
                case 'L':
                    text = value == "" ? "?" : (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) ? "T" : "F");
                    break;
                case 'D':
                    DateTime dt;
                    text = DateTime.TryParse(value, out dt) ? dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "        ";
                    break;
                default:
                    text = value.PadRight(f.Length);
                    break;
            }
            byte[] bytes = encoding.GetBytes(text);
            byte[] result = new byte[f.Length];
            for (int i = 0; i < f.Length; i++)
                result[i] = i < bytes.Length ? bytes[i] : (byte)' ';
            return result;
        }
    }
}
