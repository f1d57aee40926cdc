/*
 * Declares the WCF service contract through which callers request reports as byte arrays. Most
 * operations take a DataTable of rows plus a list of ReportViewer ReportParameter values, and
 * several also take a bool flag, barcode and QR strings and an integer id. Two further operations
 * take an int or a CompositeType.
 */
namespace ServicioPrueba
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Data;
    using Microsoft.Reporting.WebForms;
    using System.Net.Mail;

    /// <summary>
    /// WCF exposes only members marked OperationContract on this interface, so a new method needs
    /// that attribute to be callable by clients.
    /// </summary>
    [ServiceContract]
    public interface IService1
    {

        [OperationContract]
        string GetData(int value);

        [OperationContract]
        CompositeType GetDataUsingDataContract(CompositeType composite);

        [OperationContract]
        byte[] ObtenReporteEncomienda(IList<ReportParameter> _parametros);

        [OperationContract]
        byte[] ObtenReporteGenerico(DataTable _dt, IList<ReportParameter> _parametros, String report);

        /// <summary>
        /// The C# compiler fills in the null default only at call sites compiled against this
        /// interface.
        /// </summary>
        [OperationContract]
        byte[] ObtenReporteInvoice(DataTable _dt, IList<ReportParameter> _parametros, bool? watermarkOriginal = null);

        [OperationContract]
        byte[] ObtenReporteSimplificado(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, int idPedimento);

        /// <summary>
        /// WCF rejects overloaded operation names unless Name is set, so variants with extra
        /// barcode arguments get new method names.
        /// </summary>
        [OperationContract]
        byte[] ObtenReporteSimplificado2(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento);

        [OperationContract]
        byte[] ObtenReporteSimplificadoCompleto(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento);

        [OperationContract]
        byte[] ObtenReportePartidasCompleto(DataTable _dt, IList<ReportParameter> _parametros, bool? watermarkOriginal = null);

        [OperationContract]
        byte[] ObtenReporteRectificado(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento);

        [OperationContract]
        byte[] ObtenReporteVentanilla(DataTable _dt, IList<ReportParameter> _parametros, bool tieneCandados, string cadenabarcode, string cadenabarcode2, string qrcode, int idPedimento);

    }
}
