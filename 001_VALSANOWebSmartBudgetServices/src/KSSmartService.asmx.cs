/*
 * Exposes the application's server operations as one ASMX SOAP endpoint, where each web method
 * forwards its arguments to a static call on a service class and returns that call's result
 * unchanged. Clients address operations by the short MessageName values, not by the C# method
 * names, so those strings are what callers depend on. The class declares no fields and keeps
 * nothing between calls; any state lives behind the service classes and whatever the cS argument
 * selects. A few methods add server context first, either by resolving folders with Server.MapPath
 * or by unpacking fixed positions of an array argument.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Web.Services;
using VALSANO.Web.SmartBudget.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Data;
using VALSANO.Web.SmartBudget.Serialize;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using System.Web;
using log4net;
using log4net.Appender;
using VALSANO.Web.SmartBudget.BLL.Web;
using Allabex.Repmaker;

#endregion

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// The namespace URI qualifies every SOAP message and WSDL element, so generated clients break
    /// if it changes. The Basic Profile 1.1 check rejects two operations with the same message
    /// name, so every MessageName below must stay distinct.
    /// </summary>
    [WebService(Namespace = "http://www.allabex.ru/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class KSSmartService : System.Web.Services.WebService
    {
        /// <summary>
        /// The reply is a literal, so it changes only when this string is edited; no cS is needed
        /// and no service is called, so it answers even when every other call would fail.
        /// </summary>
        [WebMethod(MessageName = "GV")]//Get Version
        public string GetVersion()
        {
            return "3.0.0.26";
        }

        /// <summary>
        /// ENQ and EPD take the same pair, cS and the byte array cm, and differ only in the
        /// SqlCommon call they reach. The bytes cross the wire as base64, since ASMX serializes
        /// byte arrays that way, and are handed on as received with no decoding here.
        /// </summary>
        [WebMethod(MessageName = "ENQ")]
        public ServerQueryResult ExecNonQuery(string cS, byte[] cm)
        {
            return SqlCommon.ExecNonQuery(cS, cm);
        }

        [WebMethod(MessageName = "EPD")]//Execute Packed DataSet
        public ServerQueryResult ExecutePackedDataSet(string cS, byte[] cm)
        {
            return SqlCommon.ExecutePackedDataSet(cS, cm);
        }

        /// <summary>
        /// ReportService gets f together with the physical path of TEMP\\OUT. MapPath resolves that
        /// relative path from the directory holding this .asmx, so moving the service file changes
        /// the folder it points to.
        /// </summary>
        [WebMethod(MessageName = "GH")]
        public byte[] GetHash(string f)
        {      
            return ReportService.GetHash(f, Server.MapPath("TEMP\\OUT"));
        }

        /// <summary>
        /// The seven arguments pass through in the same order. ASMX turns parameter names into XML
        /// element names, so renaming a parameter here changes the message schema just as renaming
        /// MessageName would.
        /// </summary>
        [WebMethod(MessageName = "SD")]//Save Document
        public SaveDocumentResult SaveDocument(string cS, string ln, string oC, byte[] sd, bool sC, bool nS, string gS)
        {
            return DocumentService.SaveDocument(cS, ln, oC, sd, sC, nS, gS);
        }

        [WebMethod(MessageName = "DDs")]//Delete Documents
        public ServerQueryResult DeleteDocuments(string cS, string oLn, string[] lns, string dlM)
        {
            return DocumentService.DeleteDocuments(cS, oLn, lns, dlM);
        }

        [WebMethod(MessageName = "GPDsL")]//Get Primary Documents List
        public ServerQueryResult GetPrimaryDocumentsList(string cS, string[] lns)
        {
            return DocumentService.GetPrimaryDocumentsList(cS, lns);
        }

        [WebMethod(MessageName = "GPD")]//Get Primary Document
        public ServerQueryResult GetPrimaryDocument(string cS, string dcPh, bool uC)
        {
            return DocumentService.GetPrimaryDocument(cS, dcPh, uC);
        }

        /// <summary>
        /// This is the only document operation without cS, so its answer cannot depend on which cS
        /// a client holds.
        /// </summary>
        [WebMethod(MessageName = "CAPBP")]//Can Add Primary By Part
        public ServerQueryResult CanAddPrimaryByPart()
        {
            return DocumentService.CanAddPrimaryByPart();
        }

        [WebMethod(MessageName = "AdPD")]//Add Primary Document
        public ServerQueryResult AddPrimaryDocument(string cS, byte[] bts, string fN, bool uC, byte[] hash)
        {
            return DocumentService.AddPrimaryDocument(cS, bts, fN, uC, hash);
        }

        /// <summary>
        /// Compared with AdPD, this adds the flags f and l and otherwise forwards the same
        /// arguments. How parts are joined and when hash is used is decided inside DocumentService,
        /// not here.
        /// </summary>
        [WebMethod(MessageName = "APDBP")]//Add Primary Document By Part
        public ServerQueryResult AddPrimaryDocumentByPart(string cS, byte[] bts, string fN, bool uC, bool f, bool l, byte[] hash)
        {
            return DocumentService.AddPrimaryDocumentByPart(cS, bts, fN, uC, f, l, hash);
        }

        [WebMethod(MessageName = "RmPDs")]//Remove Primary Documents
        public ServerQueryResult RemovePrimaryDocuments(string cS, string dcLn, string lns)
        {
            return DocumentService.RemovePrimaryDocuments(cS, dcLn, lns);
        }

        [WebMethod(MessageName = "GUSAs")]//Get User Squery Access
        public ServerQueryResult GetUserSqueryAccess(string cS, string cd, string uN)
        {
            return ReportService.GetUserSqueryAccess(cS, cd, uN);
        }

        /// <summary>
        /// Obsolete only produces compiler warnings for C# callers; the operation stays published
        /// in the WSDL and callable over SOAP. Its message points client code at
        /// LoginManager.TestConnection instead.
        /// </summary>
        [Obsolete("Метод сервиса напрямую не использовать, с клиента LoginManager.TestConnection")]
        [WebMethod(MessageName = "TC")]
        public string TestConnection(string cS, bool t)
        {
            return AuthorizationService.TestConnection(cS, t);
        }

        /// <summary>
        /// Unlike TC, which returns a string, this returns an SqCnTrOb that ASMX serializes with
        /// XmlSerializer, so that type must stay public and keep a parameterless constructor.
        /// </summary>
        [WebMethod(MessageName = "TSC")]//Test Sql Connection
        public SqCnTrOb TestSqlConnection(string cS)
        {
            return AuthorizationService.TestSqlConnection(cS);
        }

        /// <summary>
        /// PrMs and PrTt both pass two physical folders, NEW_REP and TEMP/OUT, resolved from the
        /// .asmx directory. PrTt adds the template name t before them.
        /// </summary>
        [WebMethod(MessageName = "PrMs")]
        public ServerQueryResult PrepareModules()
        {
            return ReportService.PrepareModules(Server.MapPath("NEW_REP"), Server.MapPath("TEMP/OUT"));
        }

        [WebMethod(MessageName = "PrTt")]
        public ServerQueryResult PrepareTemplate(string t)
        {
            return ReportService.PrepareTemplate(t, Server.MapPath("NEW_REP"), Server.MapPath("TEMP/OUT"));
        }

        [WebMethod(MessageName = "GNT")]
        public ServerQueryResult GetNavigatorTree(string cS)
        {
            return NavigatorService.GetNavigatorTree(cS);
        }

        [WebMethod(MessageName = "GTB")]
        public ServerQueryResult GetToolBar(string cS, string cd, string vs1, string vs2, string nLn)
        {
            return ToolbarService.GetToolBar(cS, cd, vs1, vs2, nLn);
        }

        /// <summary>
        /// GRSs reaches ReportService, while GNRpSs below reaches NewReportService with vt and rpC
        /// in place of rpNm. Both stay published side by side, so the message name a client calls
        /// decides which report path runs.
        /// </summary>
        [WebMethod(MessageName = "GRSs")]
        public ServerQueryResult GetReportSettings(string cS, string gL, string rpNm, string ur)
        {
            return ReportService.GetReportSettings(cS, gL, rpNm, ur);
        }

        [WebMethod(MessageName = "GNRpSs")]
        public ServerQueryResult GetNewReportSettings(string cS, string gL, string vt, string ur, string rpC)
        {
            return NewReportService.GetReportSettings(cS, gL, vt, ur, rpC);
        }

        /// <summary>
        /// NewReportService.GetGroup takes cS last rather than first, so the arguments are
        /// reordered here. Passing them in this method's own order would put cS where ln belongs.
        /// </summary>
        [WebMethod(MessageName = "GGr")]
        public ServerQueryResult GetGroup(string cS, string ln, string rpN, string pr)
        {
            return NewReportService.GetGroup(ln, rpN, pr, cS);
        }

        [WebMethod(MessageName = "GNRpV")]
        public ServerQueryResult GetNewReportVariant(string cS, string ln, string vt, string ur)
        {
            return NewReportService.GetReportVariant(cS, ln, vt, ur);
        }

        /// <summary>
        /// Fifteen values, fourteen strings plus the byte array rcC, go to reportData in the same
        /// order. The result is ServerResult rather than ServerQueryResult, so clients read a
        /// different reply shape for this one operation.
        /// </summary>
        [WebMethod(MessageName = "GRpD")]
        public ServerResult GetReportData(string uN, string cS, string rpC, string lns, string pT, string pD, string nr, string ors, string rpN, string tr, string crT, string crG, string gL, string vt, byte[] rcC)
        {
            return reportData.GetReportData(uN, cS, rpC, lns, pT, pD, nr, ors, rpN, tr, crT, crG, gL, vt, rcC);
        }

        /// <summary>
        /// This returns a bare bool, so an outcome from reportData reaches the client only as true,
        /// false or a SOAP fault from an exception. There is no ServerQueryResult here to carry
        /// detail.
        /// </summary>
        [WebMethod(MessageName = "SRSs")]//Save Report Settings
        public bool SaveReportSettings(byte[] rC, string cS)
        {
            return reportData.SaveReportSettings(rC, cS);
        }

        /// <summary>
        /// The time is read through DateTimeService with cS. StDt further down writes it from the
        /// string dT, whose format this class does not check.
        /// </summary>
        [WebMethod(MessageName = "GDt")]//Get Date Time
        public ServerQueryResult GetDateTime(string cS)
        {
            return DateTimeService.GetDateTime(cS);
        }

        [WebMethod(MessageName = "GSh")]//Get Schema
        public ServerQueryResult GetSchema(string cS, string oC)
        {
            return DocumentService.GetSchema(cS, oC);
        }

        [WebMethod(MessageName = "GBKFs")]//Get БК Fields
        public ServerQueryResult GetBKFields(string cS)
        {
            return DocumentService.GetBKFields(cS);
        }

        /// <summary>
        /// The order here is dC then cS, the reverse of most methods, and ReportService.GetDocType
        /// receives them in that same order.
        /// </summary>
        [WebMethod(MessageName = "GDTp")]//Get Doc Type
        public ServerQueryResult GetDocType(string dC, string cS)
        {
            return ReportService.GetDocType(dC,cS);            
        }

        [WebMethod(MessageName = "GDsLs")]//Get Documents List
        public ServerQueryResult GetDocumentsList(string cS, string gLn)
        {
            return DocumentService.GetDocumentsList(cS, gLn);
        }

        /// <summary>
        /// iM and lns pass straight through. A null or empty lns array is handed on as it is,
        /// because nothing here inspects it.
        /// </summary>
        [WebMethod(MessageName = "GDcVls")]//Get Document Values
        public ServerQueryResult GetDocumentValues(string cS, string dC, string dL, bool iM, string[] lns)
        {
            return DocumentService.GetDocumentValues(cS, dC, dL, iM, lns);
        }

        [WebMethod(MessageName = "StDT")]//Set Date Time
        public ServerQueryResult SetDateTime(string cS, string dT)
        {
            return DateTimeService.SetDateTime(cS, dT);
        }

        /// <summary>
        /// sFd, sFr and sWh reach DictionaryService as separate strings, unchanged, together with
        /// dC and rDC.
        /// </summary>
        [WebMethod(MessageName = "GDicV")]//Get Dictionary View
        public ServerQueryResult GetDictionaryView(string cS, string dC, string sFd, string sFr, string sWh, string rDC)
        {
            return DictionaryService.GetDictionaryView(cS, dC, sFd, sFr, sWh, rDC);
        }

        [WebMethod(MessageName = "GCrSts")]
        public ServerQueryResult GetCryptoSettings(string cS)
        {
            return CryptoService.GetCryptoSettings(cS);
        }

        /// <summary>
        /// The message name speaks of file text, but the call goes to EDEService.GetFilesData, and
        /// sLns is forwarded as one string rather than as an array.
        /// </summary>
        [WebMethod(MessageName = "GEdFlTx")]//Get Ede File Text
        public ServerQueryResult GetEdeFileText(string cS, string dC, string sLns)
        {
            return EDEService.GetFilesData(cS,dC,sLns);
        }

        /// <summary>
        /// EDGDcLs and EDSvDcs share the triple cS, the byte array dt and oC, and differ only in
        /// the EDEService call they reach.
        /// </summary>
        [WebMethod(MessageName = "EDGDcLs")]//EDE Get Document List
        public ServerQueryResult EDEGetDocumentList(string cS, byte[] dt, string oC)
        {
            return EDEService.EDEGetDocumentList(cS, dt, oC);
        }

        [WebMethod(MessageName = "EDSvDcs")]//EDE Save Documents
        public ServerQueryResult EDESaveDocuments(string cS, byte[] dt, string oC)
        {
            return EDEService.EDESaveDocuments(cS, dt, oC);
        }

        [WebMethod(MessageName = "GSgs")]//Get Signatures
        public ServerQueryResult GetSignatures(string cS, string dC, string[] dLns)
        {
            return CryptoService.GetSignatures(cS, dC, dLns);
        }

        /// <summary>
        /// lns and sgs are separate arrays forwarded side by side; this class does not check that
        /// they have the same length. The reply is a SignDocumentResult, not a ServerQueryResult.
        /// </summary>
        [WebMethod(MessageName = "StSgs")]//Set Signatures
        public SignDocumentResult SetSignatures(string cS, string dC, string[] lns, string[] sgs)
        {
            return CryptoService.SetSignatures(cS, dC, lns, sgs);
        }

        [WebMethod(MessageName = "DSgs")]//Delete sinatures
        public ServerQueryResult DeleteSignatures(string cS, string[] lns, string oc)
        {
            return CryptoService.DeleteSignatures(cS, lns, oc);
        }

        [WebMethod(MessageName = "GDSs")]//Get Document Settings
        public ServerQueryResult GetDocumentSettings(string cS, string dC)
        {
            return DocSettingsService.GetDocumentSettings(cS, dC);
        }

        [WebMethod(MessageName = "GUrLs")]//Get User List
        public ServerQueryResult GetUserList(string cS, bool gS)
        {
            return DocSettingsService.GetUserList(cS, gS);
        }

        /// <summary>
        /// The operation is published as GStsPms but lands in DocSettingsService.GetSubPropArr,
        /// with id and ids forwarded unchanged.
        /// </summary>
        [WebMethod(MessageName = "GStsPms")]//Get Settings Params
        public ServerQueryResult GetSettingsParams(string cS, string dC, string id, string[] ids)
        {
            return DocSettingsService.GetSubPropArr(cS, dC, id, ids);
        }

        [WebMethod(MessageName = "SvSlPmVl")]//Save Some Params Value
        public ServerQueryResult SaveParamValue(string cS, string[] pms, string prVl)
        {
            return DocSettingsService.SaveParamValue(cS, pms, prVl);
        }

        [WebMethod(MessageName = "GRfDt")]
        public ServerQueryResult GetReferData(string cS, string[] ps)
        {
            return DocSettingsService.GetReferData(cS, ps);
        }

        [WebMethod(MessageName = "SvRfs")]
        public ServerQueryResult SaveRefers(string cS, string[] ps, string dN, string[] stVls, string[] chLs, string dpVl)
        {
            return DocSettingsService.SaveRefers(cS, ps, dN, stVls, chLs, dpVl);
        }

        [WebMethod(MessageName = "GPrDpVl")]
        public ServerQueryResult GetPropertyValue(string cS, string[] ps)
        {
            return DocSettingsService.GetPropertyValue(cS, ps);
        }

        [WebMethod(MessageName = "RsPrVl")]
        public ServerQueryResult ResetPropertyValue(string cS, string[] ps)
        {
            return DocSettingsService.ResetProperty(cS, ps);
        }

        [WebMethod(MessageName = "RsPrVsAl")]
        public ServerQueryResult ResetPropValueAll(string cS, string[] ps)
        {
            return DocSettingsService.ResetPropValueAll(cS, ps);
        }

        [WebMethod(MessageName = "GOpDt")]
        public ServerQueryResult GetOperData(string cS, string dC, string pC)
        {
            return DocSettingsService.GetOperData(cS, dC, pC);
        }

        /// <summary>
        /// Only oD[0] and oD[1] are read, so oD needs at least two elements. A shorter array throws
        /// IndexOutOfRangeException and a null one throws NullReferenceException, and either
        /// reaches the client as a SOAP fault. Extra elements are ignored: for oD = {"a","b","c"}
        /// the service gets "a" and "b".
        /// </summary>
        [WebMethod(MessageName = "DlOp")]
        public ServerQueryResult OperDelete(string cS, string aN, string dC, string[] oD)
        {
            return  DocSettingsService.OperDelete(cS, aN, dC, oD[0], oD[1]);
        }

        [WebMethod(MessageName = "DlOpIt")]
        public ServerQueryResult DeleteOperItem(string cS, string ln)
        {
            return DocSettingsService.ItemCascadeDelete(cS, ln);
        }

        /// <summary>
        /// The same two-slot rule as DlOp applies: oP[0] and oP[1] become the last two arguments,
        /// and an array with fewer than two elements throws before the service is reached.
        /// </summary>
        [WebMethod(MessageName = "InOp")]
        public ServerQueryResult InsertOperation(string cS, string aId, string dcId, string[] oP)
        {
            return DocSettingsService.InsertOperation(cS, aId, dcId, oP[0], oP[1]);
        }

        [WebMethod(MessageName = "GCnChs")]//Get Condition Checked Codes
        public ServerQueryResult GetConditionCheckedCodes(string cS, string dC, string aN, string ln)
        {
            return DocSettingsService.GetConditionCheckedCodes(cS, dC, aN, ln);
        }

        /// <summary>
        /// FuncInsert takes the array chO, while FuncUpdate below takes oId to name the existing
        /// item. In both, the function text fT and pLn are forwarded in the same relative order.
        /// </summary>
        [WebMethod(MessageName = "InFn")]//Insert function
        public ServerQueryResult FuncInsert(string cS, string fT, string pLn, string[] chO)
        {
            return DocSettingsService.FuncInsert(cS, fT, pLn, chO);
        }

        [WebMethod(MessageName = "UpFn")]//Update function
        public ServerQueryResult FuncUpdate(string cS, string oId, string fT, string pLn)
        {
            return DocSettingsService.FuncUpdate(cS, oId, fT, pLn);
        }

        /// <summary>
        /// CondInsert and CondUpdate receive cVls and chs as separate arrays, and nothing here
        /// checks that their lengths match. The update adds oId ahead of them.
        /// </summary>
        [WebMethod(MessageName = "InCn")]//Insert condition
        public ServerQueryResult InsertCondition(string cS, string[] cVls, string[] chs, string pLn)
        {
            return DocSettingsService.CondInsert(cS, cVls, chs, pLn);
        }

        [WebMethod(MessageName = "UpCn")]//Update condition
        public ServerQueryResult UpdateCondition(string cS, string oId, string[] cVls, string[] chs, string pLn)
        {
            return DocSettingsService.CondUpdate(cS, oId, cVls, chs, pLn);
        }

        [WebMethod(MessageName = "GnAu")]//Generate Automat SQL
        public ServerQueryResult GenerateAutomatSql(string cS, string aN, string dC)
        {
            return DocSettingsService.GenerateAutomatSql(cS, aN, dC);
        }

        /// <summary>
        /// Export forwards the list lns with the flag alEx. Import takes the data back as the
        /// single string imDt with the flag rp, so the two operations meet only inside
        /// DocSettingsService.
        /// </summary>
        [WebMethod(MessageName = "ExAu")]//Export Automat
        public ServerQueryResult ExportAutomat(string cS, string aN, string dC, string[] lns, bool alEx)
        {
            return DocSettingsService.ExportOperations(cS, aN, dC, lns, alEx);
        }

        [WebMethod(MessageName = "ImAu")]//Import Automat
        public ServerQueryResult ImportAutomat(string cS, string aN, string dC, string imDt, bool rp)
        {
            return DocSettingsService.ImportOperations(cS, aN, dC, imDt, rp);
        }

        [WebMethod(MessageName = "GFmDt")]//Get Fmt Data
        public ServerQueryResult GetFmtData(string cS, string dC, string pC, string uId)
        {
            return DocSettingsService.GetFmtData(cS, dC, pC, uId);
        }

        [WebMethod(MessageName = "SvFmPrQId")]//Set Format Primary Query Id
        public ServerQueryResult SetFmtQueryId(string cS, string dC, string qId, string uId)
        {
            return DocSettingsService.SetFmtQueryId(cS, dC, qId, uId);
        }

        /// <summary>
        /// fmD must hold at least three elements: fmD[0], fmD[1] and fmD[2] fill the three
        /// arguments before uId. A shorter or null array throws before DocSettingsService is
        /// called.
        /// </summary>
        [WebMethod(MessageName = "StFmDt")]//Save Format Primary
        public ServerQueryResult SaveFmtPrim(string cS, string dC, string pC, string[] fmD, string uId)
        {
            return DocSettingsService.SaveFmtPrim(cS, dC, pC, fmD[0], fmD[1], fmD[2], uId);
        }

        [WebMethod(MessageName = "ExFmPr")]//Export Format Primary
        public ServerQueryResult ExportFmtPrim(string cS, string[] exP)
        {
            return DocSettingsService.ExportFmtPrim(cS, exP);
        }

        [WebMethod(MessageName = "GDsSgs")]//Get Docs Signs
        public ServerQueryResult GetDocsSigns(string cS, string dC, string[] lns)
        {
            return DocumentService.GetDocsSigns(cS, dC, lns);
        }

        /// <summary>
        /// chs is a jagged array of string arrays, which ASMX serializes as nested arrays. Its rows
        /// may differ in length and pass unchanged to DocumentService.
        /// </summary>
        [WebMethod(MessageName = "StDcsSgs")]//Set Docs Signs
        public ServerQueryResult SetDocsSigns(string cS, string dC, string[] lns, string[][] chs)
        {
            return DocumentService.SetDocsSigns(cS,dC,lns,chs);
        }

        [WebMethod(MessageName = "AuStDcsSgs")]//Auto Set Docs Signs
        public ServerQueryResult AutoSetDocsSigns(string cS, string[] lns, bool mU)
        {
            return DocumentService.AutoSetDocsSigns(cS, lns, mU);
        }

        [WebMethod(MessageName = "RtDcsSgs")]//Reset Docs Signs
        public ServerQueryResult ResetDocsSigns(string cS, string[] lns)
        {
            return DocumentService.ResetDocsSigns(cS, lns);
        }

        /// <summary>
        /// The stylesheet path is built by string concatenation, so it always names ppregistry.xslt
        /// directly inside the mapped Settings folder: if MapPath returns X, the service receives
        /// X\\ppregistry.xslt.
        /// </summary>
        [WebMethod(MessageName = "CrRrRp")]//Create Reestr Report
        public ServerQueryResult CreateReestrReport(string cS, string[] lns)
        {
            return ReportService.CreateReestrReport(cS, lns, Server.MapPath("Settings") + "\\ppregistry.xslt");
        }

        [WebMethod(MessageName = "GDfAcc")]
        public ServerQueryResult GetDefaultAccount(string cS)
        {
            return PersonalAccountService.GetDefaultAccount(cS);
        }

        /// <summary>
        /// Both oAcc and nAcc are forwarded in that order, so PersonalAccountService receives the
        /// old value alongside the new one.
        /// </summary>
        [WebMethod(MessageName = "StDfAcc")]
        public ServerQueryResult SetDefaultAccount(string cS, string oAcc, string nAcc)
        {
            return PersonalAccountService.SetDefaultAccount(cS, oAcc, nAcc);
        }

        /// <summary>
        /// Unlike its neighbours, this goes to Utils rather than to a named service class; ESM near
        /// the end does the same.
        /// </summary>
        [WebMethod(MessageName = "GBkVr")]
        public ServerQueryResult GetBksVersion(string cS)
        {
            return Utils.GetBksVersion(cS);
        }

        [WebMethod(MessageName="IUSg")]
        public ServerQueryResult IsUseSigning(string cS)
        {
            return DocumentService.IsUseSigning(cS);
        }

        [WebMethod(MessageName = "StAdAt")]
        public ServerQueryResult SetAddAttr(string cS, string crLn)
        {
            return DocumentService.SetAddAttr(cS, crLn);
        }

        [WebMethod(MessageName = "SvExDc")]
        public ServerQueryResult SaveExecDoc(string cS, string dC, string qr)
        {
            return DocumentService.SaveExecDoc(cS, dC, qr);
        }

        [WebMethod(MessageName = "GUrIn")]
        public ServerQueryResult GetUserInfo(string cS)
        {
            return StateService.GetUserInfo(cS);
        }

        [WebMethod(MessageName = "GRlSt")]
        public ServerQueryResult GetReplaceSetting(string cS, string nC)
        {
            return EDEService.GetReplaceSetting(cS, nC);
        }

        /// <summary>
        /// GRs, GPn, GLt and GBrLboTb all go to StateService with cS first, and their other
        /// arguments keep the order of this signature. The array arguments bkVls and bkV pass
        /// through without being checked here.
        /// </summary>
        [WebMethod(MessageName = "GRs")]
        public ServerQueryResult GetRospis(string cS, string dL, string acc, string dt, string[] bkVls)
        {
            return StateService.GetRospis(cS, dL, acc, dt, bkVls);
        }

        [WebMethod(MessageName = "GPn")]
        public ServerQueryResult GetPlan(string cS, string dLn, string dC, string cr2, string acc, string dSt, string pd)
        {
            return StateService.GetPlan(cS, dLn, dC, cr2, acc, dSt, pd);
        }

        [WebMethod(MessageName="GLt")]
        public ServerQueryResult GetLimit(string cS, string dLn, string oC, string acc, string cr2, string bac, string dt, string[] bkV)
        {
            return StateService.GetLimit(cS, dLn, oC, acc, cr2, bac, dt, bkV);
        }

        /// <summary>
        /// fds and the jagged vls are forwarded separately, and nothing here requires each vls row
        /// to hold one value per fds entry.
        /// </summary>
        [WebMethod(MessageName="GBrLboTb")]
        public ServerQueryResult GetBrLboTable(string cS, string dLn, string dC, string[] fds, string[][] vls, string dSt, string pd)
        {
            return StateService.GetBrLboTable(cS, dLn, dC, fds, vls, dSt, pd);
        }

        [WebMethod(MessageName="GObNm")]
        public ServerQueryResult GetObjectName(string cS, string cd)
        {
            return DocumentService.GetObjectName(cS, cd);
        }

        [WebMethod(MessageName="GObFls")]
        public ServerQueryResult GetObjectFlags(string cS, string cd, string ln)
        {
            return DocumentService.GetObjectFlags(cS, cd, ln);
        }

        [WebMethod(MessageName = "GSS")]
        public ServerQueryResult GetSearchSettings(string cS, string cSO, string cOC)
        {
            return DocumentService.GetSearchSettings(cS, cSO, cOC);
        }

        [WebMethod(MessageName = "GSnLv")]
        public ServerQueryResult GetSignLevel(string cS,string oid)
        {
            return CryptoService.GetSignLevel(cS, oid);
        }

        /// <summary>
        /// lv is an int, so a request whose lv element cannot be read as an integer fails during
        /// deserialization before this method runs.
        /// </summary>
        [WebMethod(MessageName = "ChSnLv")]
        public ServerQueryResult CheckSignLevel(string cS, int lv)
        {
            return CryptoService.CheckSignLevel(cS, lv);
        }

        [WebMethod(MessageName = "CRvLs")]
        public ServerQueryResult CheckRevocationList(string cS)
        {
            return CryptoService.CheckRevocationList(cS);
        }

        [WebMethod(MessageName = "SvAnSn")]
        public ServerQueryResult SaveAuttonomSign(string cS, string snCt, string crSt, string ln, string ph)
        {
            return CryptoService.SaveAutonomSign(cS, snCt, crSt, ln, ph);
        }

        /// <summary>
        /// This takes no cS and returns FileService's string directly, so the result cannot depend
        /// on any cS.
        /// </summary>
        [WebMethod(MessageName = "LogTest")]
        public string LogTest()
        {
            return FileService.LogTest();
        }

        /// <summary>
        /// The operation is named for showing additional data, but its reply is the bool from
        /// AdminService.IsComplexAdmin for cS, unchanged.
        /// </summary>
        [WebMethod(MessageName = "SAD")]//Show Additional Data
        public bool ShowAdditionalData(string cS)
        {
            return AdminService.IsComplexAdmin(cS);
        }

        [WebMethod(MessageName = "MW")]//Make Work
        public ServerQueryResult MakeWork(string cS, bool cU, bool cT, bool chP)
        {
            return AdminService.MakeWork(cS, cU, cT, chP);
        }

        /// <summary>
        /// Only an int version is taken, with no cS, so the answer can depend only on version and
        /// on what AdminService itself holds.
        /// </summary>
        [WebMethod(MessageName = "CCV")]//Check Cache Version
        public ServerQueryResult CheckCacheVersion(int version)
        {
            return AdminService.CheckCacheVersion(version);
        }

        [WebMethod(MessageName = "RmPf")]//Remove Primary Files
        public ServerQueryResult RemovePrimaryFiles(byte[] cPs)
        {
            return AdminService.RemovePrimaryFiles(cPs);
        }

        /// <summary>
        /// d is a jagged string array; bk and d reach StateService unchanged, along with l and dS.
        /// </summary>
        [WebMethod(MessageName = "GSM")]//Get Sum Movings
        public ServerQueryResult GetSumMoving(string cS, string l, string[] bk, string[][] d, string dS)
        {
            return StateService.GetSumMoving(cS, l, bk, d, dS);
        }

        [WebMethod(MessageName = "GASd")]//Get Additional Info Data
        public ServerQueryResult GetAdditionalInfoData(string cS, string m, string p)
        {
            return StateService.GetAdditionalInfoData(cS, m, p);
        }

        /// <summary>
        /// d, m and l are forwarded to Utils unchanged, and this class does not check m, so any
        /// mode handling lives in Utils.
        /// </summary>
        [WebMethod(MessageName = "ESM")]//Execute Service Mode
        public ServerQueryResult ExecuteServiceMode(string cS, string d, string m, string[] l)
        {
            return Utils.ExecuteServiceMode(cS, d, m, l);
        }

        /// <summary>
        /// This is the last EDE-related call, and like GRlSt it reaches EDEService with no
        /// arguments besides cS.
        /// </summary>
        [WebMethod(MessageName = "GPS")]//Get Parse Settings
        public ServerQueryResult GetParseSettings(string cS)
        {
            return EDEService.GetParseSettings(cS);
        }
    }
}
