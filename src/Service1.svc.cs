/*
 * Implements a service that turns data tables and report parameters into PDF documents by
 * rendering local RDLC templates from the site's Reportes folder. Each report method follows the
 * same steps: pick a template, copy the caller's parameters into a new list, add image URLs, bind
 * one data table under the name "DataSet1", and return the bytes from Render("PDF"). The methods
 * that print barcodes first write PNG files into the Barcodes folder through the three ZXing
 * helpers. They then pass URLs to those files, built from the current request, so the template
 * loads them as external images. Every path and URL comes from HttpContext.Current, so these
 * methods only work inside a live web request. The file also holds two data contracts: a sample
 * composite type and a customs-entry record.
 */
using Microsoft.Reporting.WebForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;
using ZXing;
using ZXing.Common;
using ZXing.PDF417.Internal;
using ZXing.QrCode;

namespace ServicioPrueba
{
    // NOTE: You can use the "Rename" command on the "Refactor" menu to change the class name "Service1" in both code and config file together.
    public class Service1 : IService1
    {
        /// <summary>
        /// Echoes the number inside a fixed sentence, so 5 gives "You entered: 5".
        /// </summary>
        public string GetData(int value)
        {
            return string.Format("You entered: {0}", value);
        }

        /// <summary>
        /// Returns the same instance it received, changed in place rather than copied.
        /// </summary>
        public CompositeType GetDataUsingDataContract(CompositeType composite)
        {
            if (composite == null)
            {
                throw new ArgumentNullException("composite");
            }
            // With the default values, "Hello " becomes "Hello Suffix".
            if (composite.BoolValue)
            {
                composite.StringValue += "Suffix";
            }
            return composite;
        }



        /// <summary>
        /// Renders the CartaEncomienda template with an empty data table bound to "DataSet1", so
        /// everything the report prints must come from the parameters.
        /// </summary>
        public byte[] ObtenReporteEncomienda(IList<ReportParameter> _parametros)
        {
            // The empty table still has to be registered under the dataset name the template
            // expects, even though it holds no rows.
            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", new DataTable());

            // These outputs are required by Render's signature, and none of them is passed back to
            // the caller.
            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                // MapPath turns the virtual path into a physical file path, which needs the
                // current request's HttpContext.
                viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/CartaEncomienda.rdlc");
                // Required for the template to load images from URLs, such as watermarks or
                // barcode files served by this site.
                viewer.LocalReport.EnableExternalImages = true;

                // A null list simply skips parameter setup, so the template's own default values
                // apply.
                if (_parametros != null)
                {
                    // The names passed here have to match parameters defined in the RDLC file, or
                    // the report viewer rejects the call.
                    viewer.LocalReport.SetParameters(_parametros);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                // A null device-info argument renders the PDF with the template's own page
                // settings.
                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Renders the invoice template from the caller's table, and can add a hidden WaterMark
        /// parameter that points at an "original" or "copy" image.
        /// </summary>
        public byte[] ObtenReporteInvoice(DataTable _dt, IList<ReportParameter> _parametros, bool? watermarkOriginal = null)
        {
            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt);

            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportInvoice.rdlc");
                viewer.LocalReport.EnableExternalImages = true;

                // Copies the caller's parameters into a fresh list, so adding the watermark never
                // changes the list the caller passed in.
                IList<ReportParameter> _parametros2 = new List<ReportParameter>();

                foreach (ReportParameter _parametro in _parametros)
                {
                    _parametros2.Add(_parametro);
                }

                // A null flag means no watermark parameter at all, true selects Original4.png, and
                // false selects Copy6.png.
                if (watermarkOriginal != null) { 
                    // Builds the site's root URL from the request. ApplicationPath "/app" becomes
                    // "/app/", and a root "/" is trimmed to "" before the slash is added back, so
                    // the result never ends in a double slash.
                    String ServerUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

                    // The third argument, false, marks the parameter as hidden, so the viewer does
                    // not show it as a prompt.
                    _parametros2.Add(new ReportParameter("WaterMark", ServerUrl + "imagenes/" + (watermarkOriginal.Value ? "Original4.png" : "Copy6.png"), false));
                }

                // The check is made on the caller's list, but the merged list, including any
                // watermark, is what gets passed on.
                if (_parametros != null)
                {
                    viewer.LocalReport.SetParameters(_parametros2);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Renders any template in the Reportes folder, chosen by name without its extension, and
        /// binds the table, or an empty one when it is null.
        /// </summary>
        public byte[] ObtenReporteGenerico(DataTable _dt, IList<ReportParameter> _parametros, string report)
        {
            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt == null ? new DataTable() : _dt);

            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                // The name goes through ResolveReportPath, which throws ArgumentException if it
                // resolves to anything outside the Reportes folder.
                viewer.LocalReport.ReportPath = ResolveReportPath(report);
                viewer.LocalReport.EnableExternalImages = true;
                // Lets hyperlink actions defined in the template stay active in the rendered
                // output.
                viewer.LocalReport.EnableHyperlinks = true;

                if (_parametros != null)
                {
                    viewer.LocalReport.SetParameters(_parametros);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Writes a PDF417 barcode image for this entry, passes its URL as BarcodeUrl, and renders
        /// one of two templates depending on tieneCandados.
        /// </summary>
        public byte[] ObtenReporteSimplificado(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, int idPedimento)
        {
            // The barcode is saved as a real file because the template fetches images by URL, not
            // from memory.
            string barcodePath = HttpContext.Current.Server.MapPath("~/Barcodes/");
            // The file name depends only on the id, so a second call with the same id overwrites
            // the earlier image; id 57 gives barcode_57.png.
            string barcodeName = "barcode_" + idPedimento + ".png";
            // The image must exist on disk before rendering starts, since the report downloads it
            // through the URL set below.
            GenerateBarCodeZXing(cadenabarcode, barcodePath + barcodeName);

            string ServerUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            IList<ReportParameter> _parametros2 = new List<ReportParameter>();
            foreach (ReportParameter _parametro in _parametros)
            {
                _parametros2.Add(_parametro);
            }
            // This URL has to point at the same file written above: the Barcodes folder under the
            // site root plus the same file name.
            _parametros2.Add(new ReportParameter("BarcodeUrl", ServerUrl + "Barcodes/" + barcodeName));

            // The caller's table is bound as-is, so a null table here is passed straight to the
            // data source.
            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt);

            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                // False selects the plain template and true selects the Candados variant; both
                // receive the same parameters and data.
                if (!tieneCandados)
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimento.rdlc");
                }
                else
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimentoCandados.rdlc");
                }
                viewer.LocalReport.EnableExternalImages = true;

                // _parametros2 is always a new list at this point, so parameters are always set
                // here.
                if (_parametros2 != null)
                {
                    viewer.LocalReport.SetParameters(_parametros2);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Like ObtenReporteSimplificado, but writes three images (PDF417, Code 128 and QR) and
        /// uses the second-version templates.
        /// </summary>
        public byte[] ObtenReporteSimplificado2(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento)
        {
            string barcodePath = HttpContext.Current.Server.MapPath("~/Barcodes/");
            string barcodeName = "barcode_" + idPedimento + ".png";
            // All three names share the id, so id 57 gives barcode_57.png, barcode2_57.png and
            // QRbarcode_57.png, and each is overwritten on the next call with that id.
            string barcodeName2 = "barcode2_" + idPedimento + ".png";
            string barcodeName3 = "QRbarcode_" + idPedimento + ".png";
            // The three generators write their files in turn; if any of them throws, the method
            // stops before anything is rendered.
            GenerateBarCodeZXing(cadenabarcode, barcodePath + barcodeName);
            GenerateBarCode128ZXing(cadenabarcode2, barcodePath + barcodeName2);
            GenerateQRZXing(qrcode, barcodePath + barcodeName3);

            String ServerUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

            IList<ReportParameter> _parametros2 = new List<ReportParameter>();

            foreach (ReportParameter _parametro in _parametros)
            {
                _parametros2.Add(_parametro);
            }

            // The names BarcodeUrl, Barcode128 and QRCode must exist as parameters in the chosen
            // template.
            _parametros2.Add(new ReportParameter("BarcodeUrl", ServerUrl + "Barcodes/" + barcodeName));
            _parametros2.Add(new ReportParameter("Barcode128", ServerUrl + "Barcodes/" + barcodeName2));
            _parametros2.Add(new ReportParameter("QRCode", ServerUrl + "Barcodes/" + barcodeName3));

            // Indexes each parameter's first value by name. Dictionary.Add throws on a repeated
            // name, and Values[0] throws for a parameter with no values, so either case ends the
            // call before rendering.
            var dictionary = new Dictionary<string, string>();
            foreach (ReportParameter r in _parametros2)
            {
                dictionary.Add(r.Name, r.Values[0]);
            }

            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt);

            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                // Picks between ReportPedimento2 and ReportPedimentoCandados2.
                if (!tieneCandados)
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimento2.rdlc");
                }
                else
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimentoCandados2.rdlc");
                }
                viewer.LocalReport.EnableExternalImages = true;

                if (_parametros2 != null)
                {
                    viewer.LocalReport.SetParameters(_parametros2);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Same image and parameter steps as ObtenReporteSimplificado2, rendered with the
        /// ReportePedimentoCompleto templates.
        /// </summary>
        public byte[] ObtenReporteSimplificadoCompleto(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento)
        {
            string barcodePath = HttpContext.Current.Server.MapPath("~/Barcodes/");
            string barcodeName = "barcode_" + idPedimento + ".png";
            string barcodeName2 = "barcode2_" + idPedimento + ".png";
            string barcodeName3 = "QRbarcode_" + idPedimento + ".png";
            GenerateBarCodeZXing(cadenabarcode, barcodePath + barcodeName);
            GenerateBarCode128ZXing(cadenabarcode2, barcodePath + barcodeName2);
            GenerateQRZXing(qrcode, barcodePath + barcodeName3);

            String ServerUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

            IList<ReportParameter> _parametros2 = new List<ReportParameter>();

            foreach (ReportParameter _parametro in _parametros)
            {
                _parametros2.Add(_parametro);
            }

            _parametros2.Add(new ReportParameter("BarcodeUrl", ServerUrl + "Barcodes/" + barcodeName));
            _parametros2.Add(new ReportParameter("Barcode128", ServerUrl + "Barcodes/" + barcodeName2));
            _parametros2.Add(new ReportParameter("QRCode", ServerUrl + "Barcodes/" + barcodeName3));

            // Builds a space-prefixed list of every parameter name; for example, caller parameters
            // A and B give " A B BarcodeUrl Barcode128 QRCode".
            var nombresParametros = "";
            foreach (ReportParameter r in _parametros2)
            {
                nombresParametros += " "+r.Name;
            }

            // The same duplicate-name and empty-value rules as in the other barcode methods apply
            // here, so a repeated name throws before rendering.
            var dictionary = new Dictionary<string, string>();
            foreach (ReportParameter r in _parametros2)
            {
                dictionary.Add(r.Name, r.Values[0]);
            }

            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt);

            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                // Picks ReportePedimentoCompleto1 or ReportePedimentoCompletoCandados.
                if (!tieneCandados)
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportePedimentoCompleto1.rdlc");
                }
                else
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportePedimentoCompletoCandados.rdlc");
                }
                viewer.LocalReport.EnableExternalImages = true;

                if (_parametros2 != null)
                {
                    viewer.LocalReport.SetParameters(_parametros2);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Renders the ReportePartidasCompleto2 template with the caller's table, plus the same
        /// optional hidden WaterMark parameter that the invoice method adds.
        /// </summary>
        public byte[] ObtenReportePartidasCompleto(DataTable _dt, IList<ReportParameter> _parametros, bool? watermarkOriginal = null)
        {
            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt);
            
            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;
            
            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportePartidasCompleto2.rdlc");
                viewer.LocalReport.EnableExternalImages = true;
            
                // The copy is made inside the viewer's using block, unlike the invoice method, but
                // it serves the same purpose: the caller's list is left unchanged.
                IList<ReportParameter> _parametros2 = new List<ReportParameter>();
            
                foreach (ReportParameter _parametro in _parametros)
                {
                    _parametros2.Add(_parametro);
                }

                // As with the invoice, null adds nothing, true points at Original4.png, and false
                // points at Copy6.png under the imagenes folder.
                if (watermarkOriginal != null)
                {
                    String ServerUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

                    _parametros2.Add(new ReportParameter("WaterMark", ServerUrl + "imagenes/" + (watermarkOriginal.Value ? "Original4.png" : "Copy6.png"), false));
                }
            
                // The check looks at the caller's list but passes on the merged list, which may
                // also hold the watermark.
                if (_parametros != null)
                {
                    viewer.LocalReport.SetParameters(_parametros2);
                    viewer.LocalReport.Refresh();
                }
            
                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }
            
                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);
            
                return bytes;
            }
        }

        /// <summary>
        /// Generates the same three barcode images and URL parameters as the other full barcode
        /// methods, then renders the Rectificado templates.
        /// </summary>
        public byte[] ObtenReporteRectificado(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento)
        {
            string barcodePath = HttpContext.Current.Server.MapPath("~/Barcodes/");
            string barcodeName = "barcode_" + idPedimento + ".png";
            string barcodeName2 = "barcode2_" + idPedimento + ".png";
            string barcodeName3 = "QRbarcode_" + idPedimento + ".png";
            GenerateBarCodeZXing(cadenabarcode, barcodePath + barcodeName);
            GenerateBarCode128ZXing(cadenabarcode2, barcodePath + barcodeName2);
            GenerateQRZXing(qrcode, barcodePath + barcodeName3);

            String ServerUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

            IList<ReportParameter> _parametros2 = new List<ReportParameter>();

            foreach (ReportParameter _parametro in _parametros)
            {
                _parametros2.Add(_parametro);
            }

            _parametros2.Add(new ReportParameter("BarcodeUrl", ServerUrl + "Barcodes/" + barcodeName));
            _parametros2.Add(new ReportParameter("Barcode128", ServerUrl + "Barcodes/" + barcodeName2));
            _parametros2.Add(new ReportParameter("QRCode", ServerUrl + "Barcodes/" + barcodeName3));

            // Throws on a duplicate parameter name or a parameter with an empty value list,
            // exactly as in the other barcode methods.
            var dictionary = new Dictionary<string, string>();
            foreach (ReportParameter r in _parametros2)
            {
                dictionary.Add(r.Name, r.Values[0]);
            }

            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt);

            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                // False selects ReportPedimentoRectificado and true selects
                // ReportPedimentoRectificadoCandados.
                if (!tieneCandados)
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimentoRectificado.rdlc");
                }
                else
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimentoRectificadoCandados.rdlc");
                }
                viewer.LocalReport.EnableExternalImages = true;

                if (_parametros2 != null)
                {
                    viewer.LocalReport.SetParameters(_parametros2);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Another copy of the three-barcode flow, differing only in its templates,
        /// ReportPedimento3 and ReportPedimentoCandados3.
        /// </summary>
        public byte[] ObtenReporteVentanilla(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento)
        {
            // Shares the Barcodes folder and the id-based file names with the other barcode
            // methods, so different report types for the same id write to the same three files.
            string barcodePath = HttpContext.Current.Server.MapPath("~/Barcodes/");
            string barcodeName = "barcode_" + idPedimento + ".png";
            string barcodeName2 = "barcode2_" + idPedimento + ".png";
            string barcodeName3 = "QRbarcode_" + idPedimento + ".png";
            GenerateBarCodeZXing(cadenabarcode, barcodePath + barcodeName);
            GenerateBarCode128ZXing(cadenabarcode2, barcodePath + barcodeName2);
            GenerateQRZXing(qrcode, barcodePath + barcodeName3);

            String ServerUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";

            IList<ReportParameter> _parametros2 = new List<ReportParameter>();

            foreach (ReportParameter _parametro in _parametros)
            {
                _parametros2.Add(_parametro);
            }

            _parametros2.Add(new ReportParameter("BarcodeUrl", ServerUrl + "Barcodes/" + barcodeName));
            _parametros2.Add(new ReportParameter("Barcode128", ServerUrl + "Barcodes/" + barcodeName2));
            _parametros2.Add(new ReportParameter("QRCode", ServerUrl + "Barcodes/" + barcodeName3));

            var dictionary = new Dictionary<string, string>();
            foreach (ReportParameter r in _parametros2)
            {
                // The first value of each parameter is taken, so this step needs every parameter
                // to carry at least one value.
                dictionary.Add(r.Name, r.Values[0]);
            }

            ReportDataSource reportDataSource = new ReportDataSource("DataSet1", _dt);

            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;

            using (ReportViewer viewer = new ReportViewer())
            {
                viewer.ProcessingMode = ProcessingMode.Local;
                // False selects ReportPedimento3 and true selects ReportPedimentoCandados3.
                if (!tieneCandados)
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimento3.rdlc");
                }
                else
                {
                    viewer.LocalReport.ReportPath = System.Web.HttpContext.Current.Server.MapPath("~/Reportes/ReportPedimentoCandados3.rdlc");
                }
                viewer.LocalReport.EnableExternalImages = true;

                if (_parametros2 != null)
                {
                    viewer.LocalReport.SetParameters(_parametros2);
                    viewer.LocalReport.Refresh();
                }

                if (reportDataSource != null)
                {
                    viewer.LocalReport.DataSources.Add(reportDataSource);
                }

                byte[] bytes = viewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamids, out warnings);

                return bytes;
            }
        }

        /// <summary>
        /// Turns a report name into the full path of an .rdlc file and refuses any name whose
        /// resolved path falls outside the Reportes folder.
        /// </summary>
        private static string ResolveReportPath(string report)
        {
            // GetFullPath normalises the mapped folder, so the prefix test below compares two
            // paths in the same form.
            string basePath = Path.GetFullPath(System.Web.HttpContext.Current.Server.MapPath("~/Reportes/"));
            // The trailing separator matters: without it, a sibling folder such as "ReportesX"
            // would also pass the prefix test.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // The extension is always appended. "Factura" resolves to Reportes\Factura.rdlc, while
            // "..\Web" resolves to a file above the folder and is rejected.
            string fullPath = Path.GetFullPath(Path.Combine(basePath, report + ".rdlc"));
            // The comparison ignores case because file paths on Windows are case-insensitive.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid report name.", "report");
            }
            return fullPath;
        }

        /// <summary>
        /// Draws data as a PDF417 symbol and saves the bitmap to the file path given in url, which
        /// every caller builds from the Barcodes folder.
        /// </summary>
        private void GenerateBarCodeZXing(string data, string url)
        {
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.PDF_417;
            // Requests a 150 by 40 pixel image; ZXing sizes the symbol to fit within these bounds.
            writer.Options = new EncodingOptions
            {
                Width = 150,
                Height = 40
            };
            // A zero margin leaves no quiet zone around the symbol, so any spacing must come from
            // the report layout.
            writer.Options.Hints.Add(EncodeHintType.MARGIN, 0);
            writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, 1);
            // ZXing reads Dimensions as minimum columns, maximum columns, minimum rows and maximum
            // rows, so this fixes the symbol at 4 data columns and 24 rows; data that does not fit
            // in that grid makes Write throw.
            writer.Options.Hints.Add(EncodeHintType.PDF417_DIMENSIONS, new Dimensions(4, 4, 24, 24));
            // Disposing the bitmap right after saving releases the GDI handle on every call.
            using (Bitmap bitmap = writer.Write(data))
            {
                bitmap.Save(url);
            }
        }

        /// <summary>
        /// Draws data as a Code 128 barcode at 150 by 40 pixels with no margin and saves it to the
        /// given file path.
        /// </summary>
        private void GenerateBarCode128ZXing(string data, string url)
        {
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.CODE_128;
            writer.Options = new EncodingOptions
            {
                Width = 150,
                Height = 40
            };
            writer.Options.Hints.Add(EncodeHintType.MARGIN, 0);
            writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, 1);
            using (Bitmap bitmap = writer.Write(data))
            {
                bitmap.Save(url);
            }
        }

        /// <summary>
        /// Draws data as a 200 by 200 QR code and saves it to the given file path.
        /// </summary>
        private void GenerateQRZXing(string data, string url)
        {
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            // Text is encoded as UTF-8, and DisableECI leaves out the ECI marker that would
            // otherwise declare that character set inside the symbol.
            writer.Options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 200,
                Height = 200,
            };
            // Removes the quiet zone around the QR code, so the report must leave space around the
            // image.
            writer.Options.Hints.Add(EncodeHintType.MARGIN, 0);
            using (Bitmap bitmap = writer.Write(data))
            {
                bitmap.Save(url);
            }
        }

    }



    // Use a data contract as illustrated in the sample below to add composite types to service operations.
    [DataContract]
    public class CompositeType
        {
        /// <summary>
        /// DataContractSerializer does not run field initializers when it deserializes, so a
        /// message missing this member gives false rather than true.
        /// </summary>
        bool boolValue = true;
        /// <summary>
        /// The trailing space lets GetDataUsingDataContract produce "Hello Suffix".
        /// </summary>
        string stringValue = "Hello ";

        /// <summary>
        /// Both properties only wrap their backing fields; the DataMember attributes are what put
        /// them on the wire.
        /// </summary>
        [DataMember]
        public bool BoolValue
            {
            get { return boolValue; }
            set { boolValue = value; }
            }

        [DataMember]
        public string StringValue
            {
            get { return stringValue; }
            set { stringValue = value; }
            }
        }

    /// <summary>
    /// Carries one customs entry across the service boundary. Dates, exchange rate and gross weight
    /// travel as text, while the package count is a decimal and the id is a long.
    /// </summary>
    [DataContract]
    public class Pedimento
        {
        /// <summary>
        /// A long id, although the report methods take their id as an int.
        /// </summary>
        [DataMember]
        public long IdPedimento { get; set; }

        [DataMember]
        public string Referencia { get; set; }

        [DataMember]
        public string NumeroPedimento { get; set; }

        [DataMember]
        public string TipoOperacion { get; set; }

        [DataMember]
        public string CvePedimento { get; set; }

        [DataMember]
        public string CveOrigen { get; set; }

        [DataMember]
        public string CveDestino { get; set; }

        /// <summary>
        /// Held as a string, so no numeric format or rounding is applied to it here.
        /// </summary>
        [DataMember]
        public string TipoCambio { get; set; }

        [DataMember]
        public string PesoBruto { get; set; }

        [DataMember]
        public string CveAduana { get; set; }

        [DataMember]
        public string RFC { get; set; }

        [DataMember]
        public string CURP { get; set; }

        /// <summary>
        /// Decimal, unlike the other quantities in this contract, which are strings.
        /// </summary>
        [DataMember]
        public decimal NumeroBultos { get; set; }

        /// <summary>
        /// A plain string, so no date format is enforced by the contract.
        /// </summary>
        [DataMember]
        public string FechaEntrada { get; set; }
        /// <summary>
        /// Fecha en la que se facturó los productos amparados en el documento de transporte
        /// </summary>
        [DataMember]
        public string FechaFactura { get; set; }

        [DataMember]
        public string Transportista { get; set; }

        [DataMember]
        public string Pais { get; set; }

        [DataMember]
        public string Domicilio { get; set; }
        [DataMember]
        public string Observaciones { get; set; }

        [DataMember]
        public string Identificador { get; set; }
        }
}
