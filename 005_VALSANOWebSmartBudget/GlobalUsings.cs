// About 30 client files import both KSCommon.Services and VALSANO.Web.SmartBudget.KSPrimary, which
// both declare ServerResult and ServerQueryResult; the unqualified names mean the client's types
// (they derive from the KSPrimary ones, so they serve both).
global using ServerResult = KSCommon.Services.ServerResult;
global using ServerQueryResult = KSCommon.Services.ServerQueryResult;
