// Stand-in for the ReportViewer control's local mode (Microsoft.Reporting.WebForms), which no
// registry serves here. Only the members that ServicioPrueba calls. SetParameters checks each
// parameter against the ReportParameters that the .rdlc declares, and Render("PDF") writes a plain
// one-page PDF holding the layout's file name, the parameters set and the rows of DataSet1.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WebForms
{
    public enum ProcessingMode
    {
        Local
    }

    public class Warning
    {
    }

    public class ReportViewer : IDisposable
    {
        public ProcessingMode ProcessingMode { get; set; }

        public LocalReport LocalReport { get; } = new LocalReport();

        public void Dispose()
        {
            LocalReport.Dispose();
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Crosses WCF in every report call, so the data contract serializer carries it.
    /// </summary>
    [DataContract]
    public class ReportParameter
    {
        public ReportParameter(string name, string value) : this(name, value, true)
        {
        }

        public ReportParameter(string name, string value, bool visible)
        {
            Name = name;
            Values = new List<string> { value };
            Visible = visible;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<string> Values { get; set; }

        [DataMember]
        public bool Visible { get; set; }
    }

    public class LocalReport : IDisposable
    {
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();

        public string ReportPath { get; set; }

        public bool EnableExternalImages { get; set; }

        public bool EnableHyperlinks { get; set; }

        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            var declared = XDocument.Load(ReportPath).Descendants()
                .Where(e => e.Name.LocalName == "ReportParameter")
                .Select(e => (string)e.Attribute("Name")).ToList();
            foreach (ReportParameter parameter in parameters)
            {
                if (!declared.Contains(parameter.Name))
                {
                    throw new ArgumentException("An attempt was made to set a report parameter '" + parameter.Name + "' that is not defined in this report.");
                }
                this.parameters.RemoveAll(p => p.Name == parameter.Name);
                this.parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Nothing is cached between calls: Render processes the layout with the parameters set so far.
        /// </summary>
        public void Refresh()
        {
        }

        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            if (format != "PDF")
            {
                throw new NotSupportedException("Rendering extension " + format + " is not supported.");
            }
            // Loading the layout makes a missing or broken file fail as it would in the real control.
            XDocument.Load(ReportPath);
            var lines = new List<string> { Path.GetFileName(ReportPath) };
            lines.AddRange(parameters.Select(p => p.Name + ": " + string.Join(", ", p.Values)));
            foreach (ReportDataSource source in DataSources.Where(s => s.Name == "DataSet1"))
            {
                lines.AddRange(((DataTable)source.Value).Rows.Cast<DataRow>().Select(r => string.Join(" | ", r.ItemArray)));
            }
            mimeType = "application/pdf";
            encoding = null;
            fileNameExtension = "pdf";
            streams = new string[0];
            warnings = new Warning[0];
            return WritePdf(lines);
        }

        /// <summary>
        /// Lets go of the data sources and parameters, so the tables given to the report can be collected.
        /// </summary>
        public void Dispose()
        {
            DataSources.Clear();
            parameters.Clear();
        }

        private static byte[] WritePdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 10 Tf 12 TL 40 810 Td\n");
            foreach (string line in lines)
            {
                text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
            }
            text.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream"
            };
            // One byte per character, so the lengths of the builder are byte offsets.
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.GetEncoding(1252).GetBytes(pdf.ToString());
        }
    }
}
