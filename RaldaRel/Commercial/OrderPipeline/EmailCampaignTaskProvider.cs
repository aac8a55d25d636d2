/*
 * Scheduled task that sends queued campaign and notification emails for a host in batches, with a
 * cap on how many go out in each rolling 24-hour window. Initialize reads the cap and starts the
 * first window. Each RunTask fetches batches, picks a template for each email, fills in
 * placeholder values, sends the email, marks it sent and adds to the shared counter. ReachDailyMax
 * is checked before the first batch and after every email; it enforces the cap and also restarts
 * the window once the window has expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Net.Mail;
using System.Web;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class EmailCampaignTaskProvider : TaskProvider
    {
        /// <summary>
        /// Counts the emails handled in the current window and keeps its value across runs; every
        /// email marked sent is counted, including emails with no template and emails whose send
        /// failed.
        /// </summary>
        int count = 0;
        int dailyMaxCount;
        /// <summary>
        /// End of the current window, set to 24 hours after the last reset rather than to midnight.
        /// </summary>
        DateTime nextResetTime;


        public override void Initialize(string name, NameValueCollection config)
        {
            // Initialize values from web.config.
            base.Initialize(name, config);
            // Parse throws if dailyMaxCount is missing or is not an integer, so the provider
            // cannot start without a valid value.
            dailyMaxCount = Int32.Parse(config["dailyMaxCount"]);
            ResetCount();
        }

        protected override void RunTask(string host, IConfigurationSource cfgSrc)
        {
            DebugPrint(String.Format("EmailCampaignTask ({0}) started. Count = {1}, dailyMaxCount = {2}", host, count, dailyMaxCount));
            if (ReachDailyMax())
                return;
            List<RENBELIXEmail> emails;
            while (true)
            {
                emails = RENBELIXEmail.GetSomeForSending(host);
                DebugPrint(String.Format("Get {0} emails...", emails.Count));
                if (null == emails || emails.Count == 0)
                    return;
                // The site settings supply the URL that replaces '~' in post content and links,
                // and the sender address.
                SiteConfigurationSection configSection = (SiteConfigurationSection)cfgSrc.GetSection(SiteConfigurationSection.SectionName);
                string url = configSection.URL;
                string emailFrom = configSection.SiteEmailAddress;
                string subject = null, body = null, lastTemplateName = null, templateName = null; 
                // Maps each campaign id to its template name for this batch, so each campaign is
                // looked up only once; a campaign that is not found is cached as null, and its
                // emails are marked sent without being sent.
                Dictionary<int, string> campaignTemplate = new Dictionary<int, string>();
                foreach (RENBELIXEmail email in emails)
                {
                    templateName = email.TemplateName;
                    // When an email belongs to a campaign, the campaign's template replaces the
                    // template name stored on the email.
                    if (email.EmailCampaignId.HasValue)
                    {
                        if (!campaignTemplate.TryGetValue(email.EmailCampaignId.Value, out templateName))
                        {
                            EmailCampaign campaign = EmailCampaign.Get(host, email.EmailCampaignId.Value);
                            templateName = campaign == null ? null : campaign.TemplateName;
                            campaignTemplate[email.EmailCampaignId.Value] = templateName;
                        }
                    }
                    if (!String.IsNullOrEmpty(templateName))
                    {
                        // Subject and body are reloaded only when the template differs from the
                        // previous email's, so a run of emails with the same template reuses the
                        // text already loaded.
                        if (lastTemplateName != templateName)
                        {
                            EmailManager.LoadEmailCampaignTemplate(host, templateName, out subject, out body);
                            lastTemplateName = templateName;
                        }
                        // A format, failed-recipient or invalid-operation error skips this send
                        // without notice; the email is still marked sent below and counts toward
                        // the cap, so it is not retried.
                        try
                        {
                            NameValueCollection nvc = new NameValueCollection();
                            nvc.Add("ToEmailAddress", email.ToAddress);
                            if (email.HtmlId.HasValue)
                            {
                                DbHtml post;
                                using (RENBELIXComDataContext context = RENBELIXComDataContext.GetDataContext(host))
                                {
                                    // Single throws InvalidOperationException when no post matches
                                    // or more than one does, and the catch below absorbs it.
                                    post = context.DbHtmls.Single<DbHtml>(h => h.HtmlId == email.HtmlId);
                                }
                                nvc.Add("Post.TimeCreated", post.TimeCreated.ToString());
                                nvc.Add("Post.UserAlias", UserInfo.GetUserInfo(host, post.CreatedByUserId).UserAlias);
                                nvc.Add("Post.Title", post.Title);
                                nvc.Add("Post.Content", post.Data.Replace("~", url));
                                nvc.Add("Post.Url", HttpUtility.UrlPathEncode(post.Url.Replace("~", url)));
                            }
                            DebugPrint(String.Format("Sending to {0}", email.ToAddress));
                            EmailManager.SendEmail(subject, body, nvc, emailFrom, new String[] { email.ToAddress }, null);
                        }
                        catch (FormatException)
                        { }
                        catch (SmtpFailedRecipientException)
                        { }
                        catch (InvalidOperationException)
                        { }
                    }
                    email.MarkSent(host);
                    count++;
                    if (ReachDailyMax())
                        return;
                }
                // A batch of fewer than 100 emails ends the run; a batch of 100 or more loops back
                // to fetch another.
                if (emails.Count < 100)
                    return;
            }
        }

        private void DebugPrint(String message)
        {
            Debug.DebugPrint("Debug", message);
        }

        private bool ReachDailyMax()
        {
            // When the window has expired, the counter restarts and sending may go on. For
            // example, with dailyMaxCount 500, the 500th email stops sending until 24 hours after
            // the last reset.
            if (nextResetTime <= DateTime.Now)
            {
                ResetCount();
                return false;
            }
            else
                return count >= dailyMaxCount;
        }

        private void ResetCount()
        {
            count = 0;
            nextResetTime = DateTime.Now.AddDays(1);
        }
    }
}
