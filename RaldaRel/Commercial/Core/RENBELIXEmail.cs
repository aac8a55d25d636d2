using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// A queued e-mail: to an address, with a template or a campaign's, and the post it carries, if any.
    /// </summary>
    public class RENBELIXEmail : ILoadFromDataRow
    {
        private int emailId;
        private string toAddress;
        private string templateName;
        private int? emailCampaignId;
        private int? htmlId;

        public string ToAddress
        {
            get { return toAddress; }
        }

        public string TemplateName
        {
            get { return templateName; }
        }

        public int? EmailCampaignId
        {
            get { return emailCampaignId; }
        }

        /// <summary>
        /// The post (RENBELIX_Html) the e-mail carries.
        /// </summary>
        public int? HtmlId
        {
            get { return htmlId; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            emailId = (int)row["emailId"];
            toAddress = (string)row["toAddress"];
            templateName = row["templateName"] as string;
            emailCampaignId = DBHelper.ToNullableInt(row["emailCampaignId"]);
            htmlId = DBHelper.ToNullableInt(row["htmlId"]);
            return true;
        }

        /// <summary>
        /// Gets up to 100 of a site's e-mails not sent yet, oldest first.
        /// </summary>
        public static List<RENBELIXEmail> GetSomeForSending(string host)
        {
            Database db = DBController.CreateDatabase(host);
            return new RecordList<RENBELIXEmail>(db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_Email_GetSomeForSending")).Tables[0]);
        }

        public void MarkSent(string host)
        {
            Database db = DBController.CreateDatabase(host);
            db.ExecuteNonQuery(db.GetStoredProcCommand("RENBELIX_Email_MarkSent", emailId));
        }
    }
}
