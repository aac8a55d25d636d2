using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// A mail campaign: the template its e-mails are sent with.
    /// </summary>
    public class EmailCampaign : ILoadFromDataRow
    {
        private string templateName;

        public string TemplateName
        {
            get { return templateName; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            templateName = (string)row["templateName"];
            return true;
        }

        /// <summary>
        /// Gets a campaign; null when there is none of that id.
        /// </summary>
        public static EmailCampaign Get(string host, int emailCampaignId)
        {
            Database db = DBController.CreateDatabase(host);
            RecordList<EmailCampaign> campaigns = new RecordList<EmailCampaign>(
                db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_EmailCampaign_Get", emailCampaignId)).Tables[0]);
            return campaigns.Count == 0 ? null : campaigns[0];
        }
    }
}
