/*
 * Holds arguments passed between forms and report code: OtborArg stores two codes, a link, a
 * string and an int as given, and ReportArg stores user, connection, report code, paths and links.
 * Each ReportArg constructor turns byte arrays into comma-separated decimal text. A null array
 * yields null and an empty array yields an empty string, so the two cases stay distinguishable.
 */
using System;

namespace VALSANO.Web.SmartBudget.Forms
{
    public class OtborArg
    {
        public string dictCode;
        public string repCode;
        public string link;
        public string OtborArr;
        public int own;

        public OtborArg(string dCode, string rCode, string lnk, string otbors, int own1)
        {
            dictCode = dCode;
            repCode = rCode;
            link = lnk;
            OtborArr = otbors;
            own = own1;
        }
    }

    public class ReportArg
    {
        public string userName;
        public string connectionString;
        public string repCode;
        public string links;
        public string pathTempl;
        public string pathDbf;
        public string tree;
        public string currTree;
        public string currGroup;
        public string gateLink;

        /// <summary>
        /// Fills tree from tempBuffer and always leaves currGroup null.
        /// </summary>
        public ReportArg(string user, string cString, string code, string docLinks, string templ,
            string dbf, byte[] tempBuffer, string treeLink, string repLink)
        {
            userName = user;
            connectionString = cString;
            repCode = code;
            links = docLinks;
            pathTempl = templ;
            pathDbf = dbf;
            tree = "";
            if (tempBuffer != null)
            {
                // Each byte adds its decimal value plus a comma, so {10, 0, 255} builds
                // "10,0,255," before trimming.
                foreach (byte b in tempBuffer)
                    tree = tree + b.ToString() + ",";
                // Only the final comma is removed, because each comma follows a digit; giving
                // "10,0,255". An empty array skips this and keeps "".
                if (tree.Length > 0)
                    tree = tree.TrimEnd(',');
            }
            else
                tree = null;
            currTree = treeLink;
            currGroup = null;
            gateLink = repLink;
        }


        /// <summary>
        /// Same as the other constructor, except that currGroup is also encoded from currGroup1.
        /// </summary>
        public ReportArg(string user, string cString, string code, string docLinks, string templ,
            string dbf, byte[] tempBuffer, string treeLink, byte[] currGroup1, string repLink)
        {
            userName = user;
            connectionString = cString;
            repCode = code;
            links = docLinks;
            pathTempl = templ;
            pathDbf = dbf;
            tree = "";
            if (tempBuffer != null)
            {
                foreach (byte b in tempBuffer)
                    tree = tree + b.ToString() + ",";
                if (tree.Length > 0)
                    tree = tree.TrimEnd(',');
            }
            else
                tree = null;
            currTree = treeLink;
            currGroup = "";
            // Encodes currGroup1 like tempBuffer, so {7} gives "7", an empty array gives "" and
            // null gives null.
            if (currGroup1 != null)
            {
                foreach (byte b in currGroup1)
                    currGroup = currGroup + b.ToString() + ",";
                if (currGroup.Length > 0)
                    currGroup = currGroup.TrimEnd(',');
            }
            else
                currGroup = null;
            gateLink = repLink;
        }
    }
}
