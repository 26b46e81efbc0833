/*
 * Sends SOAP requests by HTTP POST to the web service at AppSetup.WebServiceUrl, using the setup's
 * credentials. NewRequest wraps a body built with AddValue in an envelope, a send method posts it,
 * and RespOk classifies the returned text. OldSendRequest reports failure through its bool and
 * puts text in the ref stream. SendAsyncRequest instead returns one stream, whose failure texts
 * start with "ERROR ". CallWSPDA chains NewRequest, SendAsyncRequest and RespOk for codeunit
 * WSPDA, throws on failure, and leaves in Ns a namespace manager for querying the node it returns,
 * replacing it on each call.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;
using System.Threading.Tasks;


namespace NavWMS.Process
{
    class NavWS
    {
        
        public NavWS()
        {

        }

        /// <summary>
        /// RespStream is assigned on every path: the response body on HTTP 200, otherwise an error
        /// text. The texts carry no "ERROR " prefix, so RespOk cannot tell them from success; rely
        /// on the returned bool.
        /// </summary>
        public Boolean OldSendRequest(String XmlRequest, String NavObject, String SoapAction, AppSetup MySetup, ref MemoryStream RespStream)
        {
            try
            {
                // CheckSetup returns true when the setup is incomplete, so no request is sent in
                // that case.
                if (CheckSetup(MySetup))
                {
                    RespStream = new MemoryStream(Encoding.UTF8.GetBytes("Tous les paramètres ne sont pas configurés."));
                    return false;
                }

                // The strings are joined without a separator, so WebServiceUrl must end with "/"
                // before a NavObject such as "Codeunit/WSPDA".
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MySetup.WebServiceUrl + NavObject);
                request.KeepAlive = true;
                request.Method = "POST";
                request.AllowAutoRedirect = true;
                // Setting Credentials after this line replaces the default credentials, so this
                // order keeps the explicit user, password and domain in effect.
                request.UseDefaultCredentials = true;
                request.ContentType = "text/xml;charset=utf-8";
                request.Timeout = 90000;
                // With NavObject "Codeunit/WSPDA" and SoapAction "Op", the header value is
                // "urn:microsoft-dynamics-schemas/Codeunit/WSPDA:Op".
                request.Headers.Add("SoapAction: \"urn:microsoft-dynamics-schemas/" + NavObject + ":" + SoapAction + "\"");
                request.AutomaticDecompression = DecompressionMethods.GZip;

                NetworkCredential myNetworkCredential = new NetworkCredential();
                myNetworkCredential.UserName = MySetup.Usr;
                myNetworkCredential.Password = MySetup.Pwd;
                myNetworkCredential.Domain = MySetup.Domain;
                request.Credentials = myNetworkCredential;

                // Closing the writer flushes the body into the request stream, which must happen
                // before GetResponse so the server receives the whole envelope.
                StreamWriter requestWriter = new StreamWriter(request.GetRequestStream());
                requestWriter.Write(XmlRequest);
                requestWriter.Close();

                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                {
                    // GetResponse throws WebException for error statuses, so this test only
                    // separates 200 from other responses that did not throw, such as 202.
                    if (webResponse.StatusCode== HttpStatusCode.OK)
                    {
                        StreamReader responseReader = new StreamReader(webResponse.GetResponseStream());
                        RespStream = new MemoryStream(Encoding.UTF8.GetBytes(responseReader.ReadToEnd()));
                        return true;
                    }
                    else
                    {
                        RespStream = new MemoryStream(Encoding.UTF8.GetBytes(webResponse.StatusDescription));
                        return false;
                    }
                }

            }
            catch (WebException Wex)
            {
                try
                {
                    // ProtocolError means the server answered with an error status. Its body is
                    // parsed as a SOAP fault, and a null XmlResolver keeps external references
                    // from being fetched.
                    if (Wex.Status == WebExceptionStatus.ProtocolError)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;

                        string resp;
                        using (StreamReader responseReader = new StreamReader(Wex.Response.GetResponseStream()))
                        {
                            resp = responseReader.ReadToEnd();
                        }

                        doc.LoadXml(resp);
                        XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                        ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                        ns.AddNamespace("a", "urn:microsoft-dynamics-schemas/error");
                        ns.AddNamespace("l", "fr-FR");
                        ns.AddNamespace("e", "http://schemas.microsoft.com/2003/10/Serialization/");
                        XmlElement XmlRootNode = doc.DocumentElement;

                        // If detail exists without an e:string child, the inner lookup returns
                        // null and the NullReferenceException lands in the catch below. A body
                        // that is not XML does the same through LoadXml.
                        if (XmlRootNode.SelectSingleNode("/s:Envelope/s:Body/s:Fault/detail", ns) != null)
                        {
                            RespStream = new MemoryStream(Encoding.UTF8.GetBytes(XmlRootNode.SelectSingleNode("/s:Envelope/s:Body/s:Fault/detail/e:string", ns).InnerText));
                            return false;
                        }
                    }
                    // This is reached for non-protocol failures such as timeouts or name
                    // resolution, and for faults without a detail element.
                    RespStream = new MemoryStream(Encoding.UTF8.GetBytes(Wex.Message));
                    return false;
                }
                catch (Exception GEx)
                {
                    // The parsing failure's message comes first, then the original web error.
                    RespStream = new MemoryStream(Encoding.UTF8.GetBytes(GEx.Message + " " + Wex.Message));
                    return false;
                }
            }
            catch (Exception Ex)
            {
                // Catches failures outside the web exchange, for example an invalid URI passed to
                // WebRequest.Create.
                RespStream = new MemoryStream(Encoding.UTF8.GetBytes(Ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Builds the same request as OldSendRequest but never throws. It returns the raw response
        /// bytes on success, or a UTF-8 text starting with "ERROR " on failure.
        /// </summary>
        public async Task<MemoryStream> SendAsyncRequest(String XmlRequest, String NavObject, String SoapAction, AppSetup MySetup)
        {
            try
            {
                if (CheckSetup(MySetup))
                {
                    return new MemoryStream(Encoding.UTF8.GetBytes("ERROR Tous les paramètres ne sont pas configurés."));
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MySetup.WebServiceUrl + NavObject);
                request.KeepAlive = true;
                request.Method = "POST";
                request.AllowAutoRedirect = true;
                request.UseDefaultCredentials = true;
                request.ContentType = "text/xml;charset=utf-8";
                request.Timeout = 90000;
                request.Headers.Add("SoapAction: \"urn:microsoft-dynamics-schemas/" + NavObject + ":" + SoapAction + "\"");
                request.AutomaticDecompression = DecompressionMethods.GZip;

                NetworkCredential myNetworkCredential = new NetworkCredential();
                myNetworkCredential.UserName = MySetup.Usr;
                myNetworkCredential.Password = MySetup.Pwd;
                myNetworkCredential.Domain = MySetup.Domain;
                request.Credentials = myNetworkCredential;

                StreamWriter requestWriter = new StreamWriter(request.GetRequestStream());
                requestWriter.Write(XmlRequest);
                requestWriter.Close();


                // A response that does not throw is returned as is, without a status check; error
                // statuses arrive instead as the WebException handled below.
                using (WebResponse webResponse = await request.GetResponseAsync())
                {
                    using (Stream rd = webResponse.GetResponseStream())
                    {
                        MemoryStream MemStream = new MemoryStream();

                        await rd.CopyToAsync(MemStream);
                        // Rewinds so RespOk and XmlDocument.Load read from the first byte.
                        MemStream.Position = 0;

                        return MemStream;
                    }
                }

            }
            catch (WebException Wex)
            {
                try
                {
                    if (Wex.Status == WebExceptionStatus.ProtocolError)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;

                        string resp;
                        using (StreamReader responseReader = new StreamReader(Wex.Response.GetResponseStream()))
                        {
                            resp = responseReader.ReadToEnd();
                        }

                        doc.LoadXml(resp);
                        XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                        ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                        ns.AddNamespace("a", "urn:microsoft-dynamics-schemas/error");
                        ns.AddNamespace("l", "fr-FR");
                        ns.AddNamespace("e", "http://schemas.microsoft.com/2003/10/Serialization/");
                        XmlElement XmlRootNode = doc.DocumentElement;

                        if (XmlRootNode.SelectSingleNode("/s:Envelope/s:Body/s:Fault/detail", ns) != null)
                        {
                            // Same fault extraction as in OldSendRequest. CallWSPDA strips the
                            // six-character "ERROR " prefix again before throwing.
                            return new MemoryStream(Encoding.UTF8.GetBytes("ERROR " + XmlRootNode.SelectSingleNode("/s:Envelope/s:Body/s:Fault/detail/e:string", ns).InnerText));
                        }
                    }
                    return new MemoryStream(Encoding.UTF8.GetBytes("ERROR " + Wex.Message));
                }
                catch (Exception GEx)
                {
                    return new MemoryStream(Encoding.UTF8.GetBytes("ERROR " + GEx.Message + " " + Wex.Message));
                }
            }
            catch (Exception Ex)
            {
                return new MemoryStream(Encoding.UTF8.GetBytes("ERROR " + Ex.Message));
            }
        }

        /// <summary>
        /// Reads from the current position, so the stream should be at 0, as SendAsyncRequest
        /// leaves it. Every branch rewinds so the caller can read the same bytes again. The reader
        /// is not disposed, because disposing it would close respStr.
        /// </summary>
        public Boolean RespOk(MemoryStream respStr)
        {
            StreamReader sr = new StreamReader(respStr);
            string strResp = sr.ReadToEnd();

            if (String.IsNullOrEmpty(strResp))
            {
                respStr.Position = 0;
                return false;
            }

            // A response starting with "error" in any case counts as failure.
            if (strResp.StartsWith("error", StringComparison.OrdinalIgnoreCase))
            {
                respStr.Position = 0;
                return false;
            }
            else
            {
                respStr.Position = 0;
                return true;
            }
        }

        /// <summary>
        /// Returns true when any of Domain, WebServiceUrl, Usr, Pwd or IdPDA is null or empty, for
        /// example Domain "". Picker and the location fields are not checked.
        /// </summary>
        private Boolean CheckSetup(AppSetup MySetup)
        {
            if (MySetup.Domain == null || MySetup.Domain == "")
            {
                return true;
            }
            if (MySetup.WebServiceUrl == null || MySetup.WebServiceUrl == "")
            {
                return true;
            }
            if (MySetup.Usr == null || MySetup.Usr == "")
            {
                return true;
            }
            if (MySetup.Pwd == null || MySetup.Pwd == "")
            {
                return true;
            }
            if (MySetup.IdPDA == null || MySetup.IdPDA == "")
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Prefixes of the last CallWSPDA answer: x for the codeunit, z for the XMLport.
        /// </summary>
        public XmlNamespaceManager Ns;

        /// <summary>
        /// Sends Operation to codeunit WSPDA with Params (built with AddValue, prefixes wsp and x50 for
        /// XMLport x&lt;XmlPort&gt;) and returns its Operation_Result element; throws with the error text.
        /// </summary>
        public async Task<XmlNode> CallWSPDA(String Operation, String Params, String XmlPort, AppSetup MySetup)
        {
            // With Operation "Op" and XmlPort "50000", the body becomes "<wsp:Op>…</wsp:Op>", and
            // x50 is bound to "urn:microsoft-dynamics-nav/xmlports/x50000".
            string Req = NewRequest("<wsp:" + Operation + ">" + Params + "</wsp:" + Operation + ">",
                                    "xmlns:wsp=\"urn:microsoft-dynamics-schemas/codeunit/WSPDA\" xmlns:x50=\"urn:microsoft-dynamics-nav/xmlports/x" + XmlPort + "\"");
            MemoryStream ms = await SendAsyncRequest(Req, "Codeunit/WSPDA", Operation, MySetup);
            if (!RespOk(ms))
            {
                // RespOk rewound the stream, so the full text is read. PadRight(6) keeps
                // Substring(6) from throwing on short text: "ERROR timeout" becomes "timeout", and
                // an empty response becomes "".
                throw new Exception(new StreamReader(ms).ReadToEnd().PadRight(6).Substring(6));
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Loading works because RespOk left the stream at position 0.
            doc.Load(ms);
            // The new manager is tied to this document's NameTable and replaces the one from the
            // previous call.
            Ns = new XmlNamespaceManager(doc.NameTable);
            Ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
            Ns.AddNamespace("x", "urn:microsoft-dynamics-schemas/codeunit/WSPDA");
            Ns.AddNamespace("z", "urn:microsoft-dynamics-nav/xmlports/x" + XmlPort);
            // "Op" selects x:Op_Result under the SOAP body. SelectSingleNode returns null when no
            // such element exists, so callers must handle null.
            return doc.SelectSingleNode("/s:Envelope/s:Body/x:" + Operation + "_Result", Ns);
        }

        /// <summary>
        /// NavObjectSchema is inserted as is into the Envelope start tag, so it must consist of
        /// namespace declarations like those CallWSPDA passes. The header is left empty.
        /// </summary>
        public String NewRequest(String Body, String NavObjectSchema)
        {
            return "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" " + NavObjectSchema + "><soapenv:Header/><soapenv:Body>" + Body + "</soapenv:Body></soapenv:Envelope>";
        }

        public void AddValue(ref String Body, String Tag, String Value)
        {
            // Tag and Value are appended unescaped, so Value must not contain "<" or "&". For
            // example, an empty Body with Tag "wsp:Tag" and Value "A1" becomes
            // "<wsp:Tag>A1</wsp:Tag>".
            Body = Body + "<" + Tag + ">" + Value + "</" + Tag + ">";
        }
    }
}
