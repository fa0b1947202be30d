/*
 * A client proxy that sends each call to the KSSmartService web service as a document/literal,
 * wrapped SOAP request over HTTP and returns the deserialized reply. Each public method puts its
 * arguments into an object array in declaration order and calls the inherited Invoke with its own
 * C# name. The framework then reads the SoapDocumentMethod attribute for the action and element
 * names, and the parameter names for the child elements. Most methods return a ServerQueryResult
 * whose S flag, L text and D payload callers check, as ComplexData and DateManager do. Calls are
 * synchronous and block the calling thread until a reply or an exception arrives.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace KSCommon.Services
{
    /// <summary>
    /// Прокси веб-сервиса KSSmartService. Методы клиента носят полные имена, а в SOAP уходят
    /// под короткими именами сообщений (MessageName) сервиса. Результаты-объекты приходят под
    /// именами XmlRoot своих типов (SQR, SR, SvDR, SnDR).
    /// </summary>
    [WebServiceBinding(Name = "KSSmartServiceSoap", Namespace = KSSmartService.ServiceNamespace)]
    [DesignerCategory("code")]
    public class KSSmartService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Пространство имен веб-сервиса
        /// </summary>
        public const string ServiceNamespace = "http://www.allabex.ru/";

        /// <summary>
        /// Only Url is set here. Timeout, credentials and proxy keep the SoapHttpClientProtocol
        /// defaults, so callers that need other values set them on the instance after construction.
        /// </summary>
        public KSSmartService(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Get Version
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GV", RequestElementName = "GV", RequestNamespace = ServiceNamespace, ResponseElementName = "GVResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GVResult")]
        public string GetVersion()
        {
            // Invoke returns an object array whose element 0 is the return value. The string
            // passed must equal this method's name, because the framework finds the SOAP metadata
            // by that name; a rename must change both.
            return (string)Invoke("GetVersion", new object[0])[0];
        }

        /// <summary>
        /// The wire names come only from this attribute and the parameter names. The action is
        /// ServiceNamespace plus ENQ, and cS and cm are sent as child elements with exactly those
        /// names, so renaming a parameter changes the request.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "ENQ", RequestElementName = "ENQ", RequestNamespace = ServiceNamespace, ResponseElementName = "ENQResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ExecNonQuery(string cS, byte[] cm)
        {
            // The reply element SQR is deserialized into ServerQueryResult. A SOAP fault from the
            // server arrives as a SoapException thrown by Invoke, not as a result with S set to
            // false.
            return (ServerQueryResult)Invoke("ExecNonQuery", new object[] { cS, cm })[0];
        }

        /// <summary>
        /// Execute Packed DataSet
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "EPD", RequestElementName = "EPD", RequestNamespace = ServiceNamespace, ResponseElementName = "EPDResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ExecutePackedDataSet(string cS, byte[] cm)
        {
            // In ComplexData, cS is SmartClientSettings.ConnectionString and cm is an SQL text run
            // through Misc.SerializeAndCompress. The reply's D is a byte array that
            // Misc.UnPackData turns back into a DataSet.
            return (ServerQueryResult)Invoke("ExecutePackedDataSet", new object[] { cS, cm })[0];
        }

        /// <summary>
        /// One of the calls that sends no cS, so it does not depend on
        /// SmartClientSettings.ConnectionString at all.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GH", RequestElementName = "GH", RequestNamespace = ServiceNamespace, ResponseElementName = "GHResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GHResult")]
        public byte[] GetHash(string f)
        {
            // The hash comes back as a raw byte array in the GHResult element. XmlSerializer
            // carries byte[] values as base64 text in both directions.
            return (byte[])Invoke("GetHash", new object[] { f })[0];
        }

        /// <summary>
        /// Save Document
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SD", RequestElementName = "SD", RequestNamespace = ServiceNamespace, ResponseElementName = "SDResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SvDR")]
        public SaveDocumentResult SaveDocument(string cS, string ln, string oC, byte[] sd, bool sC, bool nS, string gS)
        {
            // The only call whose reply element is SvDR, which is read into SaveDocumentResult.
            // Seven arguments go out in the listed order, with sd as base64 and sC and nS as XML
            // booleans.
            return (SaveDocumentResult)Invoke("SaveDocument", new object[] { cS, ln, oC, sd, sC, nS, gS })[0];
        }

        /// <summary>
        /// Delete Documents
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "DDs", RequestElementName = "DDs", RequestNamespace = ServiceNamespace, ResponseElementName = "DDsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult DeleteDocuments(string cS, string oLn, string[] lns, string dlM)
        {
            // lns goes out as an array element with one string child per entry. dlM follows it as
            // a plain string, and the reply is the shared SQR element.
            return (ServerQueryResult)Invoke("DeleteDocuments", new object[] { cS, oLn, lns, dlM })[0];
        }

        /// <summary>
        /// Get Primary Documents List
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GPDsL", RequestElementName = "GPDsL", RequestNamespace = ServiceNamespace, ResponseElementName = "GPDsLResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetPrimaryDocumentsList(string cS, string[] lns)
        {
            // Takes cS first and then a string array, the same shape as the array part of
            // DeleteDocuments. The answer comes back in the shared SQR element.
            return (ServerQueryResult)Invoke("GetPrimaryDocumentsList", new object[] { cS, lns })[0];
        }

        /// <summary>
        /// Get Primary Document
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GPD", RequestElementName = "GPD", RequestNamespace = ServiceNamespace, ResponseElementName = "GPDResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetPrimaryDocument(string cS, string dcPh, bool uC)
        {
            // dcPh is a plain string and uC a boolean. The three values must stay in this order,
            // because Invoke binds the array to the declared parameters by position.
            return (ServerQueryResult)Invoke("GetPrimaryDocument", new object[] { cS, dcPh, uC })[0];
        }

        /// <summary>
        /// Can Add Primary By Part
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "CAPBP", RequestElementName = "CAPBP", RequestNamespace = ServiceNamespace, ResponseElementName = "CAPBPResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult CanAddPrimaryByPart()
        {
            // The object array is empty and the method has no parameters, so the CAPBP request
            // element is sent empty and carries no cS.
            return (ServerQueryResult)Invoke("CanAddPrimaryByPart", new object[0])[0];
        }

        /// <summary>
        /// Add Primary Document
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "AdPD", RequestElementName = "AdPD", RequestNamespace = ServiceNamespace, ResponseElementName = "AdPDResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult AddPrimaryDocument(string cS, byte[] bts, string fN, bool uC, byte[] hash)
        {
            // Two byte arrays, bts and hash, each go out as base64 text. The whole bts array
            // travels in this single request body.
            return (ServerQueryResult)Invoke("AddPrimaryDocument", new object[] { cS, bts, fN, uC, hash })[0];
        }

        /// <summary>
        /// Add Primary Document By Part
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "APDBP", RequestElementName = "APDBP", RequestNamespace = ServiceNamespace, ResponseElementName = "APDBPResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult AddPrimaryDocumentByPart(string cS, byte[] bts, string fN, bool uC, bool f, bool l, byte[] hash)
        {
            // Takes the same cS, bts, fN, uC and hash as AddPrimaryDocument, plus the booleans f
            // and l placed before hash. The object array must keep that order, because values are
            // bound by position, not by name.
            return (ServerQueryResult)Invoke("AddPrimaryDocumentByPart", new object[] { cS, bts, fN, uC, f, l, hash })[0];
        }

        /// <summary>
        /// Remove Primary Documents
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "RmPDs", RequestElementName = "RmPDs", RequestNamespace = ServiceNamespace, ResponseElementName = "RmPDsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult RemovePrimaryDocuments(string cS, string dcLn, string lns)
        {
            // Unlike DeleteDocuments, lns here is a single string rather than an array, so it goes
            // out as one text element, not a list.
            return (ServerQueryResult)Invoke("RemovePrimaryDocuments", new object[] { cS, dcLn, lns })[0];
        }

        /// <summary>
        /// Get User Squery Access
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GUSAs", RequestElementName = "GUSAs", RequestNamespace = ServiceNamespace, ResponseElementName = "GUSAsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetUserSqueryAccess(string cS, string cd, string uN)
        {
            // Three plain strings with cS first. The reply is the common SQR element, read into
            // ServerQueryResult.
            return (ServerQueryResult)Invoke("GetUserSqueryAccess", new object[] { cS, cd, uN })[0];
        }

        /// <summary>
        /// Returns the TCResult element as a plain string instead of a result object. There is no S
        /// flag to check, and failures surface only as exceptions from Invoke.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "TC", RequestElementName = "TC", RequestNamespace = ServiceNamespace, ResponseElementName = "TCResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("TCResult")]
        public string TestConnection(string cS, bool t)
        {
            // t is a boolean and is sent as XML boolean text after cS.
            return (string)Invoke("TestConnection", new object[] { cS, t })[0];
        }

        /// <summary>
        /// Test Sql Connection
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "TSC", RequestElementName = "TSC", RequestNamespace = ServiceNamespace, ResponseElementName = "TSCResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("TSCResult")]
        public SqCnTrOb TestSqlConnection(string cS)
        {
            // The TSCResult element is read into SqCnTrOb, the only call here that returns that
            // type. The type has to stay XmlSerializer-compatible for the reply to deserialize.
            return (SqCnTrOb)Invoke("TestSqlConnection", new object[] { cS })[0];
        }

        /// <summary>
        /// No parameters and no cS. Invoke gets an empty array, so the PrMs request element is sent
        /// empty.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "PrMs", RequestElementName = "PrMs", RequestNamespace = ServiceNamespace, ResponseElementName = "PrMsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult PrepareModules()
        {
            return (ServerQueryResult)Invoke("PrepareModules", new object[0])[0];
        }

        /// <summary>
        /// Takes only the string t and sends no cS, so it does not depend on the connection string
        /// either.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "PrTt", RequestElementName = "PrTt", RequestNamespace = ServiceNamespace, ResponseElementName = "PrTtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult PrepareTemplate(string t)
        {
            return (ServerQueryResult)Invoke("PrepareTemplate", new object[] { t })[0];
        }

        /// <summary>
        /// Only cS goes out, and the navigator data comes back in the shared SQR element.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GNT", RequestElementName = "GNT", RequestNamespace = ServiceNamespace, ResponseElementName = "GNTResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetNavigatorTree(string cS)
        {
            return (ServerQueryResult)Invoke("GetNavigatorTree", new object[] { cS })[0];
        }

        /// <summary>
        /// vs1 and vs2 are separate string elements between cd and nLn. Reordering the arguments in
        /// the array would send each value under another element name.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GTB", RequestElementName = "GTB", RequestNamespace = ServiceNamespace, ResponseElementName = "GTBResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetToolBar(string cS, string cd, string vs1, string vs2, string nLn)
        {
            return (ServerQueryResult)Invoke("GetToolBar", new object[] { cS, cd, vs1, vs2, nLn })[0];
        }

        /// <summary>
        /// Four strings with cS first. rpNm goes out under that exact element name, so renaming the
        /// parameter changes the request the service receives.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GRSs", RequestElementName = "GRSs", RequestNamespace = ServiceNamespace, ResponseElementName = "GRSsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetReportSettings(string cS, string gL, string rpNm, string ur)
        {
            return (ServerQueryResult)Invoke("GetReportSettings", new object[] { cS, gL, rpNm, ur })[0];
        }

        /// <summary>
        /// Five strings with rpC last, while GetReportDataResult takes rpC third. The argument
        /// lists of these report calls are therefore not interchangeable.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GNRpSs", RequestElementName = "GNRpSs", RequestNamespace = ServiceNamespace, ResponseElementName = "GNRpSsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetNewReportSettings(string cS, string gL, string vt, string ur, string rpC)
        {
            return (ServerQueryResult)Invoke("GetNewReportSettings", new object[] { cS, gL, vt, ur, rpC })[0];
        }

        /// <summary>
        /// Four strings with cS first. pr is last and, like the others, is sent as a plain text
        /// element.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GGr", RequestElementName = "GGr", RequestNamespace = ServiceNamespace, ResponseElementName = "GGrResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetGroup(string cS, string ln, string rpN, string pr)
        {
            return (ServerQueryResult)Invoke("GetGroup", new object[] { cS, ln, rpN, pr })[0];
        }

        /// <summary>
        /// Starts with the same cS and ln as GetGroup, then vt and ur, matching the child elements
        /// the GNRpV request declares.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GNRpV", RequestElementName = "GNRpV", RequestNamespace = ServiceNamespace, ResponseElementName = "GNRpVResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetNewReportVariant(string cS, string ln, string vt, string ur)
        {
            return (ServerQueryResult)Invoke("GetNewReportVariant", new object[] { cS, ln, vt, ur })[0];
        }

        /// <summary>
        /// Fifteen parameters, of which only rcC is a byte array. GetReportData wraps this call and
        /// converts the SR reply into the ServerQueryResult the rest of the proxy returns.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GRpD", RequestElementName = "GRpD", RequestNamespace = ServiceNamespace, ResponseElementName = "GRpDResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SR")]
        public VALSANO.Web.SmartBudget.KSPrimary.ServerResult GetReportDataResult(string uN, string cS, string rpC, string lns, string pT, string pD, string nr, string ors, string rpN, string tr, string crT, string crG, string gL, string vt, byte[] rcC)
        {
            // Cast to the KSPrimary ServerResult. The object's runtime type is whatever
            // XmlSerializer built from the reply, which can be a derived type.
            return (VALSANO.Web.SmartBudget.KSPrimary.ServerResult)Invoke("GetReportDataResult", new object[] { uN, cS, rpC, lns, pT, pD, nr, ors, rpN, tr, crT, crG, gL, vt, rcC })[0];
        }

        /// <summary>
        /// Get Report Data. Сервис объявляет результат как SR, а отдает его с типом ServerQueryResult
        /// (xsi:type), поэтому он читается KSPrimary-типом и возвращается клиентским.
        /// </summary>
        public ServerQueryResult GetReportData(string uN, string cS, string rpC, string lns, string pT, string pD, string nr, string ors, string rpN, string tr, string crT, string crG, string gL, string vt, byte[] rcC)
        {
            // GetReportDataResult performs the SOAP call; this method only reshapes its answer.
            VALSANO.Web.SmartBudget.KSPrimary.ServerResult result = GetReportDataResult(uN, cS, rpC, lns, pT, pD, nr, ors, rpN, tr, crT, crG, gL, vt, rcC);
            // The as cast yields null when the reply is a plain ServerResult rather than a
            // ServerQueryResult, and then D is passed on as null.
            VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult data = result as VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult;
            // S, U and L are copied from the base result in every case; only the data depends on
            // the cast.
            return new ServerQueryResult(data == null ? null : data.D, result.S, result.U, result.L);
        }

        /// <summary>
        /// Save Report Settings
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SRSs", RequestElementName = "SRSs", RequestNamespace = ServiceNamespace, ResponseElementName = "SRSsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SRSsResult")]
        public bool SaveReportSettings(byte[] rC, string cS)
        {
            // Returns a bare bool from SRSsResult. rC comes before cS here, the reverse of the
            // usual order, and that order is what goes on the wire.
            return (bool)Invoke("SaveReportSettings", new object[] { rC, cS })[0];
        }

        /// <summary>
        /// Get Date Time
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDt", RequestElementName = "GDt", RequestNamespace = ServiceNamespace, ResponseElementName = "GDtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDateTime(string cS)
        {
            // The D field holds the period compressed. DateManager decompresses it with
            // KSZipHandler and reads it as UTF-16 text before parsing.
            return (ServerQueryResult)Invoke("GetDateTime", new object[] { cS })[0];
        }

        /// <summary>
        /// Get Schema
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GSh", RequestElementName = "GSh", RequestNamespace = ServiceNamespace, ResponseElementName = "GShResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetSchema(string cS, string oC)
        {
            // oC follows cS, and both are plain strings. The schema comes back in the shared SQR
            // element.
            return (ServerQueryResult)Invoke("GetSchema", new object[] { cS, oC })[0];
        }

        /// <summary>
        /// Get БК Fields
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GBKFs", RequestElementName = "GBKFs", RequestNamespace = ServiceNamespace, ResponseElementName = "GBKFsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetBKFields(string cS)
        {
            // Only cS is sent, and the field list comes back in the SQR reply.
            return (ServerQueryResult)Invoke("GetBKFields", new object[] { cS })[0];
        }

        /// <summary>
        /// Get Doc Type
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDTp", RequestElementName = "GDTp", RequestNamespace = ServiceNamespace, ResponseElementName = "GDTpResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDocType(string dC, string cS)
        {
            // dC comes before cS here, as in SaveReportSettings. Swapping the arguments at a call
            // site would send each value under the other's element name without any error on this
            // side.
            return (ServerQueryResult)Invoke("GetDocType", new object[] { dC, cS })[0];
        }

        /// <summary>
        /// Get Documents List
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDsLs", RequestElementName = "GDsLs", RequestNamespace = ServiceNamespace, ResponseElementName = "GDsLsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDocumentsList(string cS, string gLn)
        {
            // Two strings, cS and then gLn, sent in that order as child elements of GDsLs.
            return (ServerQueryResult)Invoke("GetDocumentsList", new object[] { cS, gLn })[0];
        }

        /// <summary>
        /// Get Document Values
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDcVls", RequestElementName = "GDcVls", RequestNamespace = ServiceNamespace, ResponseElementName = "GDcVlsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDocumentValues(string cS, string dC, string dL, bool iM, string[] lns)
        {
            // The boolean iM sits between the string dL and the array lns. All five values go out
            // in the declared order.
            return (ServerQueryResult)Invoke("GetDocumentValues", new object[] { cS, dC, dL, iM, lns })[0];
        }

        /// <summary>
        /// Set Date Time
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "StDT", RequestElementName = "StDT", RequestNamespace = ServiceNamespace, ResponseElementName = "StDTResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SetDateTime(string cS, string dT)
        {
            // In DateManager, dT is the uncompressed period string built by ToServerString, while
            // GetDateTime returns the period compressed.
            return (ServerQueryResult)Invoke("SetDateTime", new object[] { cS, dT })[0];
        }

        /// <summary>
        /// Get Dictionary View
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDicV", RequestElementName = "GDicV", RequestNamespace = ServiceNamespace, ResponseElementName = "GDicVResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDictionaryView(string cS, string dC, string sFd, string sFr, string sWh, string rDC)
        {
            // Six string parameters, sent in declaration order as separate child elements of
            // GDicV.
            return (ServerQueryResult)Invoke("GetDictionaryView", new object[] { cS, dC, sFd, sFr, sWh, rDC })[0];
        }

        /// <summary>
        /// Only cS is sent, and the settings come back in the shared SQR element.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GCrSts", RequestElementName = "GCrSts", RequestNamespace = ServiceNamespace, ResponseElementName = "GCrStsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetCryptoSettings(string cS)
        {
            // Like the other SQR calls, the reply's S flag has to be checked before D is used.
            return (ServerQueryResult)Invoke("GetCryptoSettings", new object[] { cS })[0];
        }

        /// <summary>
        /// Get Ede File Text
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GEdFlTx", RequestElementName = "GEdFlTx", RequestNamespace = ServiceNamespace, ResponseElementName = "GEdFlTxResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetEdeFileText(string cS, string dC, string sLns)
        {
            // sLns is one string, not an array, so it goes out as a single text element.
            return (ServerQueryResult)Invoke("GetEdeFileText", new object[] { cS, dC, sLns })[0];
        }

        /// <summary>
        /// EDE Get Document List
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "EDGDcLs", RequestElementName = "EDGDcLs", RequestNamespace = ServiceNamespace, ResponseElementName = "EDGDcLsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult EDEGetDocumentList(string cS, byte[] dt, string oC)
        {
            // dt is a byte array and travels as base64 text between cS and oC.
            return (ServerQueryResult)Invoke("EDEGetDocumentList", new object[] { cS, dt, oC })[0];
        }

        /// <summary>
        /// EDE Save Documents
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "EDSvDcs", RequestElementName = "EDSvDcs", RequestNamespace = ServiceNamespace, ResponseElementName = "EDSvDcsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult EDESaveDocuments(string cS, byte[] dt, string oC)
        {
            // Same argument shape as EDEGetDocumentList (cS, byte array dt, oC), so the two calls
            // differ only in their action and element names.
            return (ServerQueryResult)Invoke("EDESaveDocuments", new object[] { cS, dt, oC })[0];
        }

        /// <summary>
        /// Get Signatures
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GSgs", RequestElementName = "GSgs", RequestNamespace = ServiceNamespace, ResponseElementName = "GSgsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetSignatures(string cS, string dC, string[] dLns)
        {
            // dLns is a string array, sent as one element with a child per entry.
            return (ServerQueryResult)Invoke("GetSignatures", new object[] { cS, dC, dLns })[0];
        }

        /// <summary>
        /// Set Signatures
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "StSgs", RequestElementName = "StSgs", RequestNamespace = ServiceNamespace, ResponseElementName = "StSgsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SnDR")]
        public SignDocumentResult SetSignatures(string cS, string dC, string[] lns, string[] sgs)
        {
            // The reply element SnDR is read into SignDocumentResult, not ServerQueryResult.
            // Nothing here checks that lns and sgs have the same length.
            return (SignDocumentResult)Invoke("SetSignatures", new object[] { cS, dC, lns, sgs })[0];
        }

        /// <summary>
        /// Delete sinatures
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "DSgs", RequestElementName = "DSgs", RequestNamespace = ServiceNamespace, ResponseElementName = "DSgsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult DeleteSignatures(string cS, string[] lns, string oc)
        {
            // The last parameter is a lowercase oc. XML element names are case-sensitive, so the
            // element is sent as oc.
            return (ServerQueryResult)Invoke("DeleteSignatures", new object[] { cS, lns, oc })[0];
        }

        /// <summary>
        /// Get Document Settings
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDSs", RequestElementName = "GDSs", RequestNamespace = ServiceNamespace, ResponseElementName = "GDSsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDocumentSettings(string cS, string dC)
        {
            // Two strings, cS and dC. The document settings come back in the shared SQR element.
            return (ServerQueryResult)Invoke("GetDocumentSettings", new object[] { cS, dC })[0];
        }

        /// <summary>
        /// Get User List
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GUrLs", RequestElementName = "GUrLs", RequestNamespace = ServiceNamespace, ResponseElementName = "GUrLsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetUserList(string cS, bool gS)
        {
            // gS is sent as XML boolean text after cS.
            return (ServerQueryResult)Invoke("GetUserList", new object[] { cS, gS })[0];
        }

        /// <summary>
        /// Get Settings Params
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GStsPms", RequestElementName = "GStsPms", RequestNamespace = ServiceNamespace, ResponseElementName = "GStsPmsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetSettingsParams(string cS, string dC, string id, string[] ids)
        {
            // Both a single id and the array ids are sent, neither checked on this side.
            return (ServerQueryResult)Invoke("GetSettingsParams", new object[] { cS, dC, id, ids })[0];
        }

        /// <summary>
        /// Save Some Params Value
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SvSlPmVl", RequestElementName = "SvSlPmVl", RequestNamespace = ServiceNamespace, ResponseElementName = "SvSlPmVlResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SaveParamValue(string cS, string[] pms, string prVl)
        {
            // The element name SvSlPmVl does not follow the C# name. The method can be renamed
            // only together with its Invoke string, while the attribute keeps the wire name.
            return (ServerQueryResult)Invoke("SaveParamValue", new object[] { cS, pms, prVl })[0];
        }

        /// <summary>
        /// Like every method here, the action is ServiceNamespace plus the short element name, here
        /// GRfDt.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GRfDt", RequestElementName = "GRfDt", RequestNamespace = ServiceNamespace, ResponseElementName = "GRfDtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetReferData(string cS, string[] ps)
        {
            // ps is a string array, the same shape taken by the property calls below.
            return (ServerQueryResult)Invoke("GetReferData", new object[] { cS, ps })[0];
        }

        /// <summary>
        /// Six parameters mixing arrays and strings. The order cS, ps, dN, stVls, chLs, dpVl is the
        /// order on the wire.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SvRfs", RequestElementName = "SvRfs", RequestNamespace = ServiceNamespace, ResponseElementName = "SvRfsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SaveRefers(string cS, string[] ps, string dN, string[] stVls, string[] chLs, string dpVl)
        {
            // Two arrays, stVls and chLs, go out between the strings dN and dpVl.
            return (ServerQueryResult)Invoke("SaveRefers", new object[] { cS, ps, dN, stVls, chLs, dpVl })[0];
        }

        /// <summary>
        /// The action and element are GPrDpVl. Only the attribute decides the wire name, not the C#
        /// method name.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GPrDpVl", RequestElementName = "GPrDpVl", RequestNamespace = ServiceNamespace, ResponseElementName = "GPrDpVlResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetPropertyValue(string cS, string[] ps)
        {
            // Takes the same cS and ps as GetReferData.
            return (ServerQueryResult)Invoke("GetPropertyValue", new object[] { cS, ps })[0];
        }

        /// <summary>
        /// Same argument shape as GetPropertyValue, under the RsPrVl element.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "RsPrVl", RequestElementName = "RsPrVl", RequestNamespace = ServiceNamespace, ResponseElementName = "RsPrVlResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ResetPropertyValue(string cS, string[] ps)
        {
            // Like every method here, the reply's element 0 is cast to the declared return type.
            return (ServerQueryResult)Invoke("ResetPropertyValue", new object[] { cS, ps })[0];
        }

        /// <summary>
        /// Same arguments as ResetPropertyValue; only the action and element RsPrVsAl differ.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "RsPrVsAl", RequestElementName = "RsPrVsAl", RequestNamespace = ServiceNamespace, ResponseElementName = "RsPrVsAlResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ResetPropValueAll(string cS, string[] ps)
        {
            // ps goes out as an array element, with each entry as a child string.
            return (ServerQueryResult)Invoke("ResetPropValueAll", new object[] { cS, ps })[0];
        }

        /// <summary>
        /// Three strings: cS, dC and pC.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GOpDt", RequestElementName = "GOpDt", RequestNamespace = ServiceNamespace, ResponseElementName = "GOpDtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetOperData(string cS, string dC, string pC)
        {
            // The reply is the shared SQR element, read into ServerQueryResult.
            return (ServerQueryResult)Invoke("GetOperData", new object[] { cS, dC, pC })[0];
        }

        /// <summary>
        /// The element is DlOp, while the method is named OperDelete; the Invoke string must keep
        /// the C# name.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "DlOp", RequestElementName = "DlOp", RequestNamespace = ServiceNamespace, ResponseElementName = "DlOpResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult OperDelete(string cS, string aN, string dC, string[] oD)
        {
            // oD is a string array sent after aN and dC.
            return (ServerQueryResult)Invoke("OperDelete", new object[] { cS, aN, dC, oD })[0];
        }

        /// <summary>
        /// Two strings, cS and ln, under the DlOpIt element.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "DlOpIt", RequestElementName = "DlOpIt", RequestNamespace = ServiceNamespace, ResponseElementName = "DlOpItResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult DeleteOperItem(string cS, string ln)
        {
            // The Invoke string DeleteOperItem must match the C# name, not the element name
            // DlOpIt.
            return (ServerQueryResult)Invoke("DeleteOperItem", new object[] { cS, ln })[0];
        }

        /// <summary>
        /// Four parameters, with the array oP last after aId and dcId.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "InOp", RequestElementName = "InOp", RequestNamespace = ServiceNamespace, ResponseElementName = "InOpResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult InsertOperation(string cS, string aId, string dcId, string[] oP)
        {
            // Values are bound by position, so the array must keep cS, aId, dcId, oP in this
            // order.
            return (ServerQueryResult)Invoke("InsertOperation", new object[] { cS, aId, dcId, oP })[0];
        }

        /// <summary>
        /// Get Condition Checked Codes
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GCnChs", RequestElementName = "GCnChs", RequestNamespace = ServiceNamespace, ResponseElementName = "GCnChsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetConditionCheckedCodes(string cS, string dC, string aN, string ln)
        {
            // Four strings with ln last. The codes come back in the SQR reply.
            return (ServerQueryResult)Invoke("GetConditionCheckedCodes", new object[] { cS, dC, aN, ln })[0];
        }

        /// <summary>
        /// Insert function
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "InFn", RequestElementName = "InFn", RequestNamespace = ServiceNamespace, ResponseElementName = "InFnResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult FuncInsert(string cS, string fT, string pLn, string[] chO)
        {
            // chO is a string array, sent last after fT and pLn.
            return (ServerQueryResult)Invoke("FuncInsert", new object[] { cS, fT, pLn, chO })[0];
        }

        /// <summary>
        /// Update function
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "UpFn", RequestElementName = "UpFn", RequestNamespace = ServiceNamespace, ResponseElementName = "UpFnResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult FuncUpdate(string cS, string oId, string fT, string pLn)
        {
            // Unlike FuncInsert, this takes oId and no array: four plain strings.
            return (ServerQueryResult)Invoke("FuncUpdate", new object[] { cS, oId, fT, pLn })[0];
        }

        /// <summary>
        /// Insert condition
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "InCn", RequestElementName = "InCn", RequestNamespace = ServiceNamespace, ResponseElementName = "InCnResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult InsertCondition(string cS, string[] cVls, string[] chs, string pLn)
        {
            // Two arrays, cVls and chs, come before the string pLn.
            return (ServerQueryResult)Invoke("InsertCondition", new object[] { cS, cVls, chs, pLn })[0];
        }

        /// <summary>
        /// Update condition
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "UpCn", RequestElementName = "UpCn", RequestNamespace = ServiceNamespace, ResponseElementName = "UpCnResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult UpdateCondition(string cS, string oId, string[] cVls, string[] chs, string pLn)
        {
            // Same arguments as InsertCondition, with oId added after cS.
            return (ServerQueryResult)Invoke("UpdateCondition", new object[] { cS, oId, cVls, chs, pLn })[0];
        }

        /// <summary>
        /// Generate Automat SQL
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GnAu", RequestElementName = "GnAu", RequestNamespace = ServiceNamespace, ResponseElementName = "GnAuResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GenerateAutomatSql(string cS, string aN, string dC)
        {
            // Three strings: cS, aN and dC.
            return (ServerQueryResult)Invoke("GenerateAutomatSql", new object[] { cS, aN, dC })[0];
        }

        /// <summary>
        /// Export Automat
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "ExAu", RequestElementName = "ExAu", RequestNamespace = ServiceNamespace, ResponseElementName = "ExAuResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ExportAutomat(string cS, string aN, string dC, string[] lns, bool alEx)
        {
            // alEx is a boolean sent after the lns array.
            return (ServerQueryResult)Invoke("ExportAutomat", new object[] { cS, aN, dC, lns, alEx })[0];
        }

        /// <summary>
        /// Import Automat
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "ImAu", RequestElementName = "ImAu", RequestNamespace = ServiceNamespace, ResponseElementName = "ImAuResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ImportAutomat(string cS, string aN, string dC, string imDt, bool rp)
        {
            // imDt is a string here, not a byte array, and rp is sent as an XML boolean last.
            return (ServerQueryResult)Invoke("ImportAutomat", new object[] { cS, aN, dC, imDt, rp })[0];
        }

        /// <summary>
        /// Get Fmt Data
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GFmDt", RequestElementName = "GFmDt", RequestNamespace = ServiceNamespace, ResponseElementName = "GFmDtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetFmtData(string cS, string dC, string pC, string uId)
        {
            // Four strings, with uId last.
            return (ServerQueryResult)Invoke("GetFmtData", new object[] { cS, dC, pC, uId })[0];
        }

        /// <summary>
        /// Set Format Primary Query Id
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SvFmPrQId", RequestElementName = "SvFmPrQId", RequestNamespace = ServiceNamespace, ResponseElementName = "SvFmPrQIdResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SetFmtQueryId(string cS, string dC, string qId, string uId)
        {
            // The element is SvFmPrQId, though the method is named SetFmtQueryId. qId comes
            // between dC and uId.
            return (ServerQueryResult)Invoke("SetFmtQueryId", new object[] { cS, dC, qId, uId })[0];
        }

        /// <summary>
        /// Save Format Primary
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "StFmDt", RequestElementName = "StFmDt", RequestNamespace = ServiceNamespace, ResponseElementName = "StFmDtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SaveFmtPrim(string cS, string dC, string pC, string[] fmD, string uId)
        {
            // The element is StFmDt. fmD is the only array, fourth of five parameters.
            return (ServerQueryResult)Invoke("SaveFmtPrim", new object[] { cS, dC, pC, fmD, uId })[0];
        }

        /// <summary>
        /// Export Format Primary
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "ExFmPr", RequestElementName = "ExFmPr", RequestNamespace = ServiceNamespace, ResponseElementName = "ExFmPrResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ExportFmtPrim(string cS, string[] exP)
        {
            // exP is a string array and the only value sent besides cS.
            return (ServerQueryResult)Invoke("ExportFmtPrim", new object[] { cS, exP })[0];
        }

        /// <summary>
        /// Get Docs Signs
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDsSgs", RequestElementName = "GDsSgs", RequestNamespace = ServiceNamespace, ResponseElementName = "GDsSgsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDocsSigns(string cS, string dC, string[] lns)
        {
            // lns is a string array after cS and dC.
            return (ServerQueryResult)Invoke("GetDocsSigns", new object[] { cS, dC, lns })[0];
        }

        /// <summary>
        /// Set Docs Signs
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "StDcsSgs", RequestElementName = "StDcsSgs", RequestNamespace = ServiceNamespace, ResponseElementName = "StDcsSgsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SetDocsSigns(string cS, string dC, string[] lns, string[][] chs)
        {
            // chs is a jagged string array, sent as an array of inner arrays. Nothing here checks
            // its length against lns.
            return (ServerQueryResult)Invoke("SetDocsSigns", new object[] { cS, dC, lns, chs })[0];
        }

        /// <summary>
        /// Auto Set Docs Signs
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "AuStDcsSgs", RequestElementName = "AuStDcsSgs", RequestNamespace = ServiceNamespace, ResponseElementName = "AuStDcsSgsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult AutoSetDocsSigns(string cS, string[] lns, bool mU)
        {
            // mU is a boolean sent after the lns array.
            return (ServerQueryResult)Invoke("AutoSetDocsSigns", new object[] { cS, lns, mU })[0];
        }

        /// <summary>
        /// Reset Docs Signs
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "RtDcsSgs", RequestElementName = "RtDcsSgs", RequestNamespace = ServiceNamespace, ResponseElementName = "RtDcsSgsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ResetDocsSigns(string cS, string[] lns)
        {
            // Sends only cS and the lns array.
            return (ServerQueryResult)Invoke("ResetDocsSigns", new object[] { cS, lns })[0];
        }

        /// <summary>
        /// Create Reestr Report
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "CrRrRp", RequestElementName = "CrRrRp", RequestNamespace = ServiceNamespace, ResponseElementName = "CrRrRpResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult CreateReestrReport(string cS, string[] lns)
        {
            // Same argument shape as ResetDocsSigns: cS and a string array.
            return (ServerQueryResult)Invoke("CreateReestrReport", new object[] { cS, lns })[0];
        }

        /// <summary>
        /// Only cS is sent, and the account comes back in the SQR reply.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GDfAcc", RequestElementName = "GDfAcc", RequestNamespace = ServiceNamespace, ResponseElementName = "GDfAccResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetDefaultAccount(string cS)
        {
            // The reply is the shared SQR element, so callers read S before D.
            return (ServerQueryResult)Invoke("GetDefaultAccount", new object[] { cS })[0];
        }

        /// <summary>
        /// oAcc and nAcc are both plain strings sent after cS.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "StDfAcc", RequestElementName = "StDfAcc", RequestNamespace = ServiceNamespace, ResponseElementName = "StDfAccResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SetDefaultAccount(string cS, string oAcc, string nAcc)
        {
            // Three values, in the declared order cS, oAcc, nAcc.
            return (ServerQueryResult)Invoke("SetDefaultAccount", new object[] { cS, oAcc, nAcc })[0];
        }

        /// <summary>
        /// Only cS. The answer comes in SQR, not as a bare string like GetVersion.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GBkVr", RequestElementName = "GBkVr", RequestNamespace = ServiceNamespace, ResponseElementName = "GBkVrResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetBksVersion(string cS)
        {
            // Like every call, this blocks the calling thread until the reply arrives.
            return (ServerQueryResult)Invoke("GetBksVersion", new object[] { cS })[0];
        }

        /// <summary>
        /// Returns SQR rather than a bare bool like ShowAdditionalData, so the answer is read from
        /// the result object.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "IUSg", RequestElementName = "IUSg", RequestNamespace = ServiceNamespace, ResponseElementName = "IUSgResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult IsUseSigning(string cS)
        {
            // Only cS is sent.
            return (ServerQueryResult)Invoke("IsUseSigning", new object[] { cS })[0];
        }

        /// <summary>
        /// crLn is the second string, after cS.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "StAdAt", RequestElementName = "StAdAt", RequestNamespace = ServiceNamespace, ResponseElementName = "StAdAtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SetAddAttr(string cS, string crLn)
        {
            // The reply is the shared SQR element.
            return (ServerQueryResult)Invoke("SetAddAttr", new object[] { cS, crLn })[0];
        }

        /// <summary>
        /// Three strings, with qr last.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SvExDc", RequestElementName = "SvExDc", RequestNamespace = ServiceNamespace, ResponseElementName = "SvExDcResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SaveExecDoc(string cS, string dC, string qr)
        {
            // qr goes out as a plain text element; nothing is compressed on this side.
            return (ServerQueryResult)Invoke("SaveExecDoc", new object[] { cS, dC, qr })[0];
        }

        /// <summary>
        /// Only cS is sent.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GUrIn", RequestElementName = "GUrIn", RequestNamespace = ServiceNamespace, ResponseElementName = "GUrInResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetUserInfo(string cS)
        {
            // The user information comes back in the SQR reply.
            return (ServerQueryResult)Invoke("GetUserInfo", new object[] { cS })[0];
        }

        /// <summary>
        /// nC follows cS.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GRlSt", RequestElementName = "GRlSt", RequestNamespace = ServiceNamespace, ResponseElementName = "GRlStResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetReplaceSetting(string cS, string nC)
        {
            // The Invoke string GetReplaceSetting must stay equal to the C# method name.
            return (ServerQueryResult)Invoke("GetReplaceSetting", new object[] { cS, nC })[0];
        }

        /// <summary>
        /// bkVls is the only array and is sent last.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GRs", RequestElementName = "GRs", RequestNamespace = ServiceNamespace, ResponseElementName = "GRsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetRospis(string cS, string dL, string acc, string dt, string[] bkVls)
        {
            // Four strings come before the bkVls array, in the declared order.
            return (ServerQueryResult)Invoke("GetRospis", new object[] { cS, dL, acc, dt, bkVls })[0];
        }

        /// <summary>
        /// Seven parameters, all plain strings.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GPn", RequestElementName = "GPn", RequestNamespace = ServiceNamespace, ResponseElementName = "GPnResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetPlan(string cS, string dLn, string dC, string cr2, string acc, string dSt, string pd)
        {
            // Values are bound by position, so the seven strings must keep this order.
            return (ServerQueryResult)Invoke("GetPlan", new object[] { cS, dLn, dC, cr2, acc, dSt, pd })[0];
        }

        /// <summary>
        /// Eight parameters, with the array bkV last; the seven strings before it must keep their
        /// order.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GLt", RequestElementName = "GLt", RequestNamespace = ServiceNamespace, ResponseElementName = "GLtResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetLimit(string cS, string dLn, string oC, string acc, string cr2, string bac, string dt, string[] bkV)
        {
            // The reply is the shared SQR element.
            return (ServerQueryResult)Invoke("GetLimit", new object[] { cS, dLn, oC, acc, cr2, bac, dt, bkV })[0];
        }

        /// <summary>
        /// vls is a jagged string array, like chs in SetDocsSigns, and fds is a flat array sent as
        /// a separate element.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GBrLboTb", RequestElementName = "GBrLboTb", RequestNamespace = ServiceNamespace, ResponseElementName = "GBrLboTbResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetBrLboTable(string cS, string dLn, string dC, string[] fds, string[][] vls, string dSt, string pd)
        {
            // Seven values in declared order, with dSt and pd as trailing strings.
            return (ServerQueryResult)Invoke("GetBrLboTable", new object[] { cS, dLn, dC, fds, vls, dSt, pd })[0];
        }

        /// <summary>
        /// Two strings, cS and cd.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GObNm", RequestElementName = "GObNm", RequestNamespace = ServiceNamespace, ResponseElementName = "GObNmResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetObjectName(string cS, string cd)
        {
            // The name comes back in the SQR reply.
            return (ServerQueryResult)Invoke("GetObjectName", new object[] { cS, cd })[0];
        }

        /// <summary>
        /// Three strings: cS, cd and ln.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GObFls", RequestElementName = "GObFls", RequestNamespace = ServiceNamespace, ResponseElementName = "GObFlsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetObjectFlags(string cS, string cd, string ln)
        {
            // The flags come back in the SQR reply.
            return (ServerQueryResult)Invoke("GetObjectFlags", new object[] { cS, cd, ln })[0];
        }

        /// <summary>
        /// cSO and cOC follow cS.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GSS", RequestElementName = "GSS", RequestNamespace = ServiceNamespace, ResponseElementName = "GSSResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetSearchSettings(string cS, string cSO, string cOC)
        {
            // Three values, in the declared order.
            return (ServerQueryResult)Invoke("GetSearchSettings", new object[] { cS, cSO, cOC })[0];
        }

        /// <summary>
        /// The second parameter is a lowercase oid, and the element is sent under that exact name.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GSnLv", RequestElementName = "GSnLv", RequestNamespace = ServiceNamespace, ResponseElementName = "GSnLvResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetSignLevel(string cS, string oid)
        {
            // The reply is the shared SQR element.
            return (ServerQueryResult)Invoke("GetSignLevel", new object[] { cS, oid })[0];
        }

        /// <summary>
        /// lv is an int and is sent as XML integer text.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "ChSnLv", RequestElementName = "ChSnLv", RequestNamespace = ServiceNamespace, ResponseElementName = "ChSnLvResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult CheckSignLevel(string cS, int lv)
        {
            // The reply is read into ServerQueryResult.
            return (ServerQueryResult)Invoke("CheckSignLevel", new object[] { cS, lv })[0];
        }

        /// <summary>
        /// Only cS is sent.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "CRvLs", RequestElementName = "CRvLs", RequestNamespace = ServiceNamespace, ResponseElementName = "CRvLsResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult CheckRevocationList(string cS)
        {
            // The result comes back in the SQR reply.
            return (ServerQueryResult)Invoke("CheckRevocationList", new object[] { cS })[0];
        }

        /// <summary>
        /// Five plain strings.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SvAnSn", RequestElementName = "SvAnSn", RequestNamespace = ServiceNamespace, ResponseElementName = "SvAnSnResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult SaveAuttonomSign(string cS, string snCt, string crSt, string ln, string ph)
        {
            // Values are bound by position: cS, snCt, crSt, ln, ph.
            return (ServerQueryResult)Invoke("SaveAuttonomSign", new object[] { cS, snCt, crSt, ln, ph })[0];
        }

        /// <summary>
        /// Show Additional Data
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "SAD", RequestElementName = "SAD", RequestNamespace = ServiceNamespace, ResponseElementName = "SADResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SADResult")]
        public bool ShowAdditionalData(string cS)
        {
            // Returns a bare bool from SADResult, so there is no S flag, and failures arrive only
            // as exceptions from Invoke.
            return (bool)Invoke("ShowAdditionalData", new object[] { cS })[0];
        }

        /// <summary>
        /// Make Work
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "MW", RequestElementName = "MW", RequestNamespace = ServiceNamespace, ResponseElementName = "MWResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult MakeWork(string cS, bool cU, bool cT, bool chP)
        {
            // Three booleans follow cS, each sent as XML boolean text.
            return (ServerQueryResult)Invoke("MakeWork", new object[] { cS, cU, cT, chP })[0];
        }

        /// <summary>
        /// Check Cache Version
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "CCV", RequestElementName = "CCV", RequestNamespace = ServiceNamespace, ResponseElementName = "CCVResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult CheckCacheVersion(int version)
        {
            // Sends no cS. version is an int sent as XML integer text.
            return (ServerQueryResult)Invoke("CheckCacheVersion", new object[] { version })[0];
        }

        /// <summary>
        /// Remove Primary Files
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "RmPf", RequestElementName = "RmPf", RequestNamespace = ServiceNamespace, ResponseElementName = "RmPfResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult RemovePrimaryFiles(byte[] cPs)
        {
            // The only argument is the byte array cPs, sent as base64, with no cS.
            return (ServerQueryResult)Invoke("RemovePrimaryFiles", new object[] { cPs })[0];
        }

        /// <summary>
        /// Get Sum Movings
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GSM", RequestElementName = "GSM", RequestNamespace = ServiceNamespace, ResponseElementName = "GSMResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetSumMoving(string cS, string l, string[] bk, string[][] d, string dS)
        {
            // d is a jagged string array and bk a flat one. dS is the trailing string.
            return (ServerQueryResult)Invoke("GetSumMoving", new object[] { cS, l, bk, d, dS })[0];
        }

        /// <summary>
        /// Get Additional Info Data
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GASd", RequestElementName = "GASd", RequestNamespace = ServiceNamespace, ResponseElementName = "GASdResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetAdditionalInfoData(string cS, string m, string p)
        {
            // m and p are single strings after cS.
            return (ServerQueryResult)Invoke("GetAdditionalInfoData", new object[] { cS, m, p })[0];
        }

        /// <summary>
        /// Execute Service Mode
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "ESM", RequestElementName = "ESM", RequestNamespace = ServiceNamespace, ResponseElementName = "ESMResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult ExecuteServiceMode(string cS, string d, string m, string[] l)
        {
            // l is a string array, the last of four parameters.
            return (ServerQueryResult)Invoke("ExecuteServiceMode", new object[] { cS, d, m, l })[0];
        }

        /// <summary>
        /// Get Parse Settings
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "GPS", RequestElementName = "GPS", RequestNamespace = ServiceNamespace, ResponseElementName = "GPSResponse", ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SQR")]
        public ServerQueryResult GetParseSettings(string cS)
        {
            // Only cS is sent, and the settings come back in the shared SQR element.
            return (ServerQueryResult)Invoke("GetParseSettings", new object[] { cS })[0];
        }

    }
}
