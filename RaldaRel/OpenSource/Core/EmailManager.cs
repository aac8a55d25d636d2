/*
 * Sends HTML email built from stored templates. A template file is found by host and name, read in
 * full, and split into subject and body at a leading subject tag. Tokens are then replaced in both
 * parts, and the message goes out through SmtpClient. The campaign path reads and splits a
 * template the same way, but fills the body with store tokens and SKU tokens in that order and
 * returns it without sending anything.
 */
using System.IO;
using System.Collections.Specialized;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using System.Web;



namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// This class is used to send out email based on template. Template can either be a
    /// campaign template or just an email template, which is the template used
    /// to send out email to notificate customer.
    /// </summary>
    public class EmailManager
    {

        #region Public methods


        public static void Send(
            string templateName,
            NameValueCollection tokensToReplace,
            string from,
            ICollection<string> to)
        {
            // Uses the current site's host and sends with no Bcc list.
            Send(SiteNavigation.GetHost(),
                          templateName,
                          tokensToReplace,
                          from,
                          to,
                null
                          );
        }
        public static void Send(string host,
                          string templateName,
                          NameValueCollection tokensToReplace,
                          string from,
                          ICollection<string> to,
                          ICollection<string> bcc  //can be null
                          )
        {


            string fileName =
                 new DbTemplate().GetFile(host, templateName);


            // The whole file is read into memory, and a missing file makes File.ReadAllText throw
            // before any mail is built.
            string template = File.ReadAllText(fileName);



            string subject;
            string content;

            SplitSubjectAndContent(template, out subject, out content);


            SendEmail(subject, content, tokensToReplace, from, to, bcc);

        }


        public static void SendEmail(string subject, string content,
                          NameValueCollection tokensToReplace,
                          string from,
                          ICollection<string> to,
                          ICollection<string> bcc  //can be null
                          )
        {
            // Both the message and the client are disposed when the block ends, including after a
            // failed Send.
            using (MailMessage mail = new MailMessage())
            using (SmtpClient client = new SmtpClient(null))
            {
                mail.From = new MailAddress(from);

                foreach (string e in to)
                {
                    mail.To.Add(e);
                }

                if (null != bcc)
                {
                    foreach (string e in bcc)
                    {
                        mail.Bcc.Add(e);
                    }
                }


                // Tokens are replaced in the subject too, so the fallback subject's tokens from
                // SplitSubjectAndContent are filled here.
                mail.Subject = Utils.ReplaceTokens(subject, tokensToReplace);


                mail.Body = Utils.ReplaceTokens(content, tokensToReplace);

                mail.IsBodyHtml = true;

                client.Send(mail);
            }
        }

        #endregion


        #region Email campaign support

        public static void LoadEmailCampaignTemplate(
            string host,
            string templateName,
            out string subject,
            out string content)
        {

            string fileName =
                 new DbTemplate().GetFile(host, templateName);

            string template = File.ReadAllText(fileName);


            SplitSubjectAndContent(template, out subject, out content);



            // Only the content gets store tokens and SKU tokens, and the subject is returned
            // exactly as written in the template.
            NameValueCollection tokens = Utils.GetStoreTokens(host);

            content = Utils.ReplaceTokens(content, tokens);

            // replace all sku tokens with sku
            content = Utils.ReplaceSKUTokens(host, content);

        }


        /// <summary>
        /// Take the email subject out of template
        /// </summary>
        public static void SplitSubjectAndContent(string template,
            out string subject, out string content)
        {

            // Singleline lets the content group run across newlines to the end. The subject may
            // not contain < or >, and any text before the tag is dropped. For example,
            // "<subject>Hi</subject>\nBody" gives the subject "Hi" and the content "\nBody".
            Match m = Regex.Match(template,
                @"<subject>(?<subject>[^<>]*)</subject>(?<content>.*)",
                RegexOptions.Singleline);

            if (m.Success)
            {
                subject = m.Groups["subject"].Value;
                content = m.Groups["content"].Value;
            }
            else
            {
                // do best to help
                subject = @"Your %Store.Name% Order#  %Order.OrderNumber%";
                // Without a subject tag, the whole template is used as the body.
                content = template;
            }

        }

        public static string MergeSubjectAndContent(
            string subject,
            string content)
        {
            // Writes the form that SplitSubjectAndContent reads back, though splitting the result
            // keeps the "\n" at the start of the content.
            return string.Format("<subject>{0}</subject>\n{1}", subject, content);
        }



        #endregion

    }
}
