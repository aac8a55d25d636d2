/*
 * Sends credit card authorizations, sales and captures to the LinkPoint gateway over a TLS socket
 * that presents a client certificate. Initialize must run before any transaction: it reads the
 * store number and certificate password, and turns a numeric certificate id into the certificate
 * file used later. Authorize, Sale and Capture all go through LinkPointCreditCardTransaction,
 * which builds an XML order, sends it with MakeRequest, reads the reply with ParseResponse and
 * maps the result onto a PaymentTransaction. Network and parse failures are caught there and
 * become an unsuccessful transaction that carries the exception message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using RaldaRel.OpenSource.Core;
using RaldaRel.OpenSource.Payment;

namespace RaldaRel.Commercial.Payment
{
    public class LinkPointePaymentProvider : CreditCardPaymentProvider
	{
        /// <summary>
        /// TCP port used for every gateway connection, whichever host linkPointHost resolves to.
        /// </summary>
        const int port = 1129;
        string storeNumber;
        string keyFileSpec;
        string certPassword;
        bool sendToProduction = false;
        string gatewayHost;

        // The "gatewayHost" setting replaces either host.
        string linkPointHost { get { return gatewayHost ?? (sendToProduction ? "secure.linkpt.net" : "staging.linkpt.net"); } }  
        /// <summary>
        /// Holds the raw text of the r_* elements of one gateway reply; ParseResponse fills every
        /// property, and LinkPointCreditCardTransaction interprets the strings.
        /// </summary>
        private class LinkPointResponse
        {
            public string AVS { get; set; }
            public string OrderNum { get; set; }
            public string Error { get; set; }
            public string Approved { get; set; }
            public string Code { get; set; }
            public string Message { get; set; }
            public string Ref { get; set; }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "LinkPointPaymentProvider";
            }

            // base.Initialize runs first, so the provider name is set even if a later check
            // throws.
            base.Initialize(name, config);

            storeNumber = config["storeNumber"];
            if (string.IsNullOrEmpty(storeNumber))
            {
                throw new ProviderException("Store Number is empty");
            }

            // A missing or unparsable value leaves sendToProduction false, so the staging host is
            // used unless gatewayHost is set.
            Boolean.TryParse(config["sendToProduction"], out sendToProduction);
            gatewayHost = config["gatewayHost"];
            
            var keyFile = config["keyFile"];
            if (string.IsNullOrEmpty(keyFile))
            {
                throw new ProviderException("Digital Certificate file is empty");
            }

            certPassword = config["certPassword"];
            if (string.IsNullOrEmpty(certPassword))
            {
                throw new ProviderException("Certificate password is empty");
            }

            // host is used only for the certificate lookup below, yet it is required like the
            // other settings.
            var host = config["host"];
            if (string.IsNullOrEmpty(host))
            {
                throw new ProviderException("host is empty");
            }

            int id;
            // keyFile must hold a numeric id rather than a path: "42" is passed with host to
            // GetFile, and MakeRequest opens the returned string as the PKCS12 file, while a value
            // like "cert.p12" fails here.
            if (int.TryParse(keyFile, out id))
            {
                keyFileSpec = new Binary().GetFile(host, id);
            }
            else
            {
                throw new ProviderException("Cannot get LinkPoint Digital Certificate file from DB");
            }
        }

        public override string Name
        {
            get { return "LinkPoint"; }
        }

        public override PaymentTransaction Authorize(Order order)
		{
			return LinkPointCreditCardTransaction(order, PaymentTransactionType.Authorize);
		}

        public override PaymentTransaction Capture(Order order)
        {
            // Only the presence of an earlier authorization is checked; the capture request is
            // built from the order alone, with the same oid format as the authorization.
            var auth = order.GetLastAuthorizationTransaction();

            if (auth == null)
            {
                throw new ApplicationException("Order doesn't have a successful authorization transaction.");
            }
            else
            {
                return LinkPointCreditCardTransaction(order, PaymentTransactionType.Capture);
            }
        }

        public override PaymentTransaction Sale(Order order)
		{
			return LinkPointCreditCardTransaction(order, PaymentTransactionType.Sale);
		}

        public override PaymentTransaction Refund(Order order, decimal amount)
        {
            throw new ApplicationException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Lists the settings an administrator edits; host and gatewayHost are also read by
        /// Initialize but are not listed here.
        /// </summary>
        public override List<ProviderAttribute> GetConfigurationSettings()
        {
            return new List<ProviderAttribute> 
            {
                new ProviderAttribute("sendToProduction", "Send To Production Site", ConfigurationValueType.Boolean ),
                new ProviderAttribute("storeNumber", "Store Number", ConfigurationValueType.String, true),
                new ProviderAttribute("keyFile", "Digital Certificate (PKCS12)", ConfigurationValueType.File, true),
                new ProviderAttribute("certPassword", "Certificate Password", ConfigurationValueType.Password, true)
            };
        }

        #region private functions
        private PaymentTransaction LinkPointCreditCardTransaction(Order order, PaymentTransactionType type)
        {
            string orderType = null;

            // Maps the transaction type to the gateway ordertype; any other type throws before a
            // request is built.
            switch (type)
            {
                case PaymentTransactionType.Authorize:
                    orderType = "PREAUTH";
                    break;
                case PaymentTransactionType.Sale:
                    orderType = "SALE";
                    break;
                case PaymentTransactionType.Capture:
                    orderType = "POSTAUTH";
                    break;
                default:
                    throw new NotImplementedException();  
            }

            // The request is written in memory as a single order element with no XML declaration,
            // and it is sent as one string.
            StringWriter sw = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.WriteStartElement("order");

            writer.WriteStartElement("merchantinfo");
            writer.WriteElementString("configfile", storeNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("orderoptions");
            writer.WriteElementString("ordertype", orderType);
            writer.WriteEndElement();

            writer.WriteStartElement("transactiondetails");
            writer.WriteElementString("transactionorigin", "ECI");
            writer.WriteElementString("oid", string.Format("RENBELIX_{0}", order.OrderId));
            writer.WriteElementString("invoice_number", order.OrderNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("payment");
            // Invariant culture keeps a dot as the decimal separator whatever the server culture,
            // giving 12.50 rather than 12,50.
            writer.WriteElementString("chargetotal", Utils.Round(order.OrderTotalAmount).ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            writer.WriteStartElement("creditcard");
            writer.WriteElementString("cardnumber", order.CreditCard.CardNumber);
            // The expiry year needs at least four characters: Substring(2, 2) turns "2027" into
            // "27" and throws on shorter input, before anything is sent.
            writer.WriteElementString("cardexpmonth", order.CreditCard.ExpireMonth);
            //strip off the 20 from 2010
            writer.WriteElementString("cardexpyear", order.CreditCard.ExpireYear.Substring(2, 2));
            writer.WriteElementString("cvmvalue", order.CreditCard.CVV2);
            writer.WriteElementString("cvmindicator", "provided");
            writer.WriteEndElement();

            writer.WriteStartElement("billing");
            writer.WriteElementString("name", string.Format("{0} {1}", order.BillingAddress.FirstName, order.BillingAddress.LastName));
            
            if (!string.IsNullOrEmpty(order.BillingAddress.CompanyName))
                writer.WriteElementString("company", order.BillingAddress.CompanyName);
            
            writer.WriteElementString("address1", order.BillingAddress.Address1);
            
            if (!string.IsNullOrEmpty(order.BillingAddress.Address2))
                writer.WriteElementString("address2", order.BillingAddress.Address2);
            
            writer.WriteElementString("city", order.BillingAddress.City);
            writer.WriteElementString("state", Address.GetStandardStateName(order.BillingAddress));
            writer.WriteElementString("zip", order.BillingAddress.Zipcode);
            writer.WriteElementString("country", order.BillingAddress.Country.CodeISO3166);
            writer.WriteElementString("phone", order.BillingAddress.Phone);
            //AVS
            writer.WriteElementString("addrnum", order.BillingAddress.Address1);
            writer.WriteEndElement();
           
            writer.WriteEndElement();
            
            LinkPointResponse response = null;
            string msg = null;
            string debug = null;
            // Exceptions from the socket, the TLS handshake or XML parsing are caught here, so the
            // caller gets a failed transaction instead.
            try 
            {
                // debug keeps the raw reply text so it can be stored on the transaction.
                debug = MakeRequest(sw.ToString());
                response = ParseResponse(debug);
            }
            catch (Exception ex) 
            {
                msg = ex.Message;
            }

            PaymentTransaction paymentTransaction = new PaymentTransaction();
            paymentTransaction.PaymentGatewayType = PaymentGatewayType.LinkPoint;
            paymentTransaction.PaymentTransactionType = type;
            // Amount records the unrounded total, while the request sent the rounded one.
            paymentTransaction.Amount = order.OrderTotalAmount;

            if (response != null)
            {
                paymentTransaction.Response = response.Approved;
                paymentTransaction.TransactionDate = DateTime.Now;
                // Approval needs the exact, case-sensitive string APPROVED; any other value,
                // including an empty r_approved, counts as a decline.
                paymentTransaction.Success = response.Approved == "APPROVED";

                if (!string.IsNullOrEmpty(response.AVS))
                {
                    // This code is outside the try block, so a non-empty r_avs shorter than three
                    // characters throws to the caller. For example, "YYYM" gives AVS "YYY" and CVV
                    // "M".
                    paymentTransaction.AVS = response.AVS.Substring(0, 3);
                    paymentTransaction.CVV = response.AVS.Substring(3);
                }

                paymentTransaction.Debug = debug;
                paymentTransaction.AuthorizationCode = response.Code;

                if (!paymentTransaction.Success)
                    msg = string.Format("{0} - {1}", response.Message, response.Error);
            }
            else
            {
                paymentTransaction.Success = false;
            }

            // Error is null for an approval, holds the exception message when no reply was parsed,
            // and holds the combined gateway text for a decline.
            paymentTransaction.Error = msg;

            return paymentTransaction;
        }

        private string MakeRequest(string request)
        {
            // The collection carries the client certificate that is presented during the TLS
            // handshake.
            var cert = new X509CertificateCollection();

            Byte[] buffer = Encoding.UTF8.GetBytes(request);
            
            StringBuilder messageData = new StringBuilder();
            Byte[] readBuffer = new Byte[2048];
            
            // The certificate's key is not persisted, and is released when the request ends.
            using (X509Certificate2 certificate = new X509Certificate2(keyFileSpec, certPassword))
            using (TcpClient client = new TcpClient(linkPointHost, port))
            {
                cert.Add(certificate);
                using(SslStream stream = new SslStream(client.GetStream(), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null))
                {
                    // The same host name is used for the connection and for the server name check;
                    // only TLS 1.0 to 1.2 are offered, and revocation is not checked.
                    stream.AuthenticateAsClient(linkPointHost, cert, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                    stream.Write(buffer);
                    stream.Flush();

                    // Receive the server response.
                    Int32 bytes = -1;

                    // The loop ends only when Read returns 0, which happens once the server closes
                    // its side; each chunk of up to 2048 bytes is decoded as UTF-8 and appended.
                    while ((bytes = stream.Read(readBuffer, 0, readBuffer.Length)) > 0)
                    {
                       messageData.Append(Encoding.UTF8.GetString(readBuffer, 0, bytes));
                    }
                }
            }

            return messageData.ToString();
        }
        /// <summary>
        /// Accepts the gateway's certificate only when the platform reports no name, chain or
        /// availability error.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
       
        private LinkPointResponse ParseResponse(string response)
        {
            // The reply is wrapped in one Response root so that its sibling r_* elements parse as
            // a single document; "<r_code>1</r_code><r_approved>APPROVED</r_approved>" becomes one
            // element with those two children.
            string xmlResponse = "<Response>" + response.Trim() + "</Response>";
            
            XDocument xml = XDocument.Load(new StringReader(xmlResponse));
            
            var query = from r in xml.Descendants("Response")
                        select new LinkPointResponse()
                        {
                            // Every r_* element must be present: for a missing one Element returns
                            // null and reading Value throws, and the caller turns that into a
                            // failed transaction.
                            Ref = r.Element("r_ref").Value,
                            Error = r.Element("r_error").Value,
                            OrderNum = r.Element("r_ordernum").Value,
                            Message = r.Element("r_message").Value,
                            Code = r.Element("r_code").Value,
                            Approved = r.Element("r_approved").Value,
                            AVS = r.Element("r_avs").Value
                        };
            
            // Single expects exactly one Response element, so a reply that contains its own
            // Response element yields two and throws.
            return query.Single();
        }
        #endregion
    }
}
