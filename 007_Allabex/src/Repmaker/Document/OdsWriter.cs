/*
 * Packs a list of report sheets into an OpenDocument spreadsheet zip. Write creates the file,
 * stores the mimetype entry first and uncompressed, then has PutXml stream the manifest and
 * content.xml into their own entries through XmlWriter callbacks. WriteContent emits a shared
 * number style and per-sheet column-width styles, then one table per sheet. WriteCell turns each
 * value into a typed cell that carries the display text from ReportSheet.FormatValue alongside the
 * raw value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace Allabex.Repmaker.Document
{
    /// <summary>
    /// Листы отчета в документ OpenOffice Calc (.ods, OpenDocument): архив с файлом mimetype
    /// (первым, без сжатия), META-INF/manifest.xml и content.xml с таблицами листов
    /// </summary>
    public static class OdsWriter
    {
        #region Поля
        /// <summary>
        /// Written both as the mimetype entry and as the media type of the manifest's root entry,
        /// so the two always match.
        /// </summary>
        private const string MimeType = "application/vnd.oasis.opendocument.spreadsheet";
        private const string Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        private const string Table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
        private const string Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        private const string Style = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
        private const string Fo = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0";
        private const string Number = "urn:oasis:names:tc:opendocument:xmlns:datastyle:1.0";
        private const string Manifest = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";
        #endregion

        public static void Write(List<ReportSheet> sheets, string fileName)
        {
            using (ZipOutputStream zip = new ZipOutputStream(new FileStream(fileName, FileMode.Create, FileAccess.Write)))
            {
                // Zip64 extensions are switched off, so entries are written in the classic zip
                // layout.
                zip.UseZip64 = UseZip64.Off;

                // OpenDocument wants mimetype as the first entry, stored without compression.
                // Because it is stored, its size and CRC-32 are computed in advance and set on the
                // entry before PutNextEntry.
                byte[] mime = Encoding.ASCII.GetBytes(MimeType);
                Crc32 crc = new Crc32();
                crc.Update(mime);
                ZipEntry entry = new ZipEntry("mimetype");
                entry.CompressionMethod = CompressionMethod.Stored;
                entry.Size = mime.Length;
                entry.Crc = crc.Value;
                zip.PutNextEntry(entry);
                zip.Write(mime, 0, mime.Length);

                // Only mimetype has a fixed place. Finish writes the central directory before the
                // using block closes the file.
                PutXml(zip, "META-INF/manifest.xml", WriteManifest);
                PutXml(zip, "content.xml", w => WriteContent(w, sheets));
                zip.Finish();
            }
        }

        private static void PutXml(ZipOutputStream zip, string name, Action<XmlWriter> write)
        {
            zip.PutNextEntry(new ZipEntry(name));
            XmlWriterSettings settings = new XmlWriterSettings();
            // No byte-order mark is written at the start of the XML parts.
            settings.Encoding = new UTF8Encoding(false);
            // Disposing the XmlWriter flushes its output but leaves the zip stream open, so
            // CloseEntry and the following entries can still use it.
            settings.CloseOutput = false;
            using (XmlWriter w = XmlWriter.Create(zip, settings))
            {
                write(w);
            }
            zip.CloseEntry();
        }

        private static void WriteManifest(XmlWriter w)
        {
            w.WriteStartDocument();
            w.WriteStartElement("manifest", "manifest", Manifest);
            w.WriteAttributeString("manifest", "version", Manifest, "1.2");
            // The root entry "/" describes the package itself and carries the spreadsheet media
            // type.
            WriteFileEntry(w, "/", MimeType);
            WriteFileEntry(w, "content.xml", "text/xml");
            w.WriteEndElement();
            w.WriteEndDocument();
        }

        private static void WriteFileEntry(XmlWriter w, string path, string mediaType)
        {
            w.WriteStartElement("manifest", "file-entry", Manifest);
            w.WriteAttributeString("manifest", "full-path", Manifest, path);
            w.WriteAttributeString("manifest", "media-type", Manifest, mediaType);
            w.WriteEndElement();
        }

        private static void WriteContent(XmlWriter w, List<ReportSheet> sheets)
        {
            w.WriteStartDocument();
            w.WriteStartElement("office", "document-content", Office);
            // Prefixes are declared once on the root element, so every later element and attribute
            // reuses them.
            w.WriteAttributeString("xmlns", "table", null, Table);
            w.WriteAttributeString("xmlns", "text", null, Text);
            w.WriteAttributeString("xmlns", "style", null, Style);
            w.WriteAttributeString("xmlns", "fo", null, Fo);
            w.WriteAttributeString("xmlns", "number", null, Number);
            w.WriteAttributeString("office", "version", Office, "1.2");

            // Стиль дробных чисел (два знака, разряды) и стили ширины колонок: co<лист>_<колонка>
            w.WriteStartElement("office", "automatic-styles", Office);
            // N2 shows two decimals with digit grouping. The cell style named fraction points to
            // it, and WriteCell assigns that style to fractional numbers.
            w.WriteStartElement("number", "number-style", Number);
            w.WriteAttributeString("style", "name", Style, "N2");
            w.WriteStartElement("number", "number", Number);
            w.WriteAttributeString("number", "decimal-places", Number, "2");
            w.WriteAttributeString("number", "min-integer-digits", Number, "1");
            w.WriteAttributeString("number", "grouping", Number, "true");
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteStartElement("style", "style", Style);
            w.WriteAttributeString("style", "name", Style, "fraction");
            w.WriteAttributeString("style", "family", Style, "table-cell");
            w.WriteAttributeString("style", "data-style-name", Style, "N2");
            w.WriteEndElement();
            for (int s = 0; s < sheets.Count; s++)
            {
                int[] widths = sheets[s].ColumnWidths();
                for (int c = 0; c < widths.Length; c++)
                {
                    w.WriteStartElement("style", "style", Style);
                    // Each style name carries the sheet and column index, so widths from different
                    // sheets never collide; co1_3 is the fourth column of the second sheet.
                    w.WriteAttributeString("style", "name", Style, string.Format("co{0}_{1}", s, c));
                    w.WriteAttributeString("style", "family", Style, "table-column");
                    w.WriteStartElement("style", "table-column-properties", Style);
                    // The width is widths[c] + 2, clamped to 8..255, times 0.21 cm. A width of 10
                    // gives 12 and 2.52cm; a width of 3 is raised to 8 and gives 1.68cm.
                    w.WriteAttributeString("style", "column-width", Style,
                                           (0.21 * Math.Min(255, Math.Max(8, widths[c] + 2))).ToString("0.00", CultureInfo.InvariantCulture) + "cm");
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
            }
            w.WriteEndElement();

            w.WriteStartElement("office", "body", Office);
            w.WriteStartElement("office", "spreadsheet", Office);
            for (int s = 0; s < sheets.Count; s++)
            {
                ReportSheet sheet = sheets[s];
                int columns = sheet.ColumnCount;
                w.WriteStartElement("table", "table", Table);
                // A sheet without a name gets Лист followed by its one-based position.
                w.WriteAttributeString("table", "name", Table, string.IsNullOrEmpty(sheet.Name) ? "Лист" + (s + 1) : sheet.Name);
                for (int c = 0; c < columns; c++)
                {
                    w.WriteStartElement("table", "table-column", Table);
                    w.WriteAttributeString("table", "style-name", Table, string.Format("co{0}_{1}", s, c));
                    w.WriteEndElement();
                }
                foreach (object[] row in sheet.Rows)
                {
                    w.WriteStartElement("table", "table-row", Table);
                    // A row with no values still gets one empty cell, so the row element is not
                    // left empty.
                    if (row.Length == 0)
                    {
                        w.WriteStartElement("table", "table-cell", Table);
                        w.WriteEndElement();
                    }
                    foreach (object value in row)
                        WriteCell(w, value);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndDocument();
        }

        private static void WriteCell(XmlWriter w, object value)
        {
            w.WriteStartElement("table", "table-cell", Table);
            // Null and DBNull become cells with no value type and no text.
            if (value != null && value != DBNull.Value)
            {
                if (value is DateTime)
                {
                    w.WriteAttributeString("office", "value-type", Office, "date");
                    // A date goes into date-value in ISO form, independent of the current culture.
                    w.WriteAttributeString("office", "date-value", Office, ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
                }
                else if (ReportSheet.IsNumber(value))
                {
                    w.WriteAttributeString("office", "value-type", Office, "float");
                    // Numbers that ReportSheet.IsFraction accepts get the two-decimal style; other
                    // numbers keep the default cell format.
                    if (ReportSheet.IsFraction(value))
                        w.WriteAttributeString("table", "style-name", Table, "fraction");
                    // The raw number is written through decimal in invariant form with a dot,
                    // separate from the display text added below.
                    w.WriteAttributeString("office", "value", Office, Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    w.WriteAttributeString("office", "value-type", Office, "string");
                }
                // Every non-empty cell also carries its FormatValue text in a text:p child, next
                // to its typed value.
                w.WriteElementString("text", "p", Text, ReportSheet.FormatValue(value));
            }
            w.WriteEndElement();
        }
    }
}
