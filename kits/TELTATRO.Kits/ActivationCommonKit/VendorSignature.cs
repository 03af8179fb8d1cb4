using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// Checks the vendor's signature on licence keys and activation codes. Both are XML documents
    /// with one enveloped XML signature over the whole document, made with the vendor's private
    /// key; only the public half is held here, so nothing in the kits can make a key or a code.
    /// </summary>
    internal static class VendorSignature
    {
        /// <summary>
        /// The vendor's RSA public key (SubjectPublicKeyInfo, DER, base64).
        /// </summary>
        const string PublicKey =
            "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAwui+hLCl7DZKhhAC+wrPdc5UoQOEKaDCTIRIM49pLbnWk1UCHdUVOdLhoWf1MNZl" +
            "RTaEFM7xtllO3V/ZvpIPbbdl989KMJ08kKf/uepY9Wos4Ok/Rs4ePGBAiI6R6HjCIvCtg3z0iyeZbvT4uAzADoKmLeOin8m08vUHK+53gVyp" +
            "dBUiPIOF5RKoJ4CeFAAs7CPZQJz5eAwhvM9HYLQD2Urs6iBRTqAGIHIIthhriMh/pVuvKx9i5UYEPA276tnXTh3B1srMHckO1NdjeDy2r7wg" +
            "R5PKdpQ/ViSVfkxABG7XbHw9O0u/LtfpJc8WCS/fsTb0T/5EJy5xAjevjNqh/wIDAQAB";

        /// <summary>
        /// The document's root element when it is named rootName and the vendor's signature over
        /// the whole document checks; null for anything else.
        /// </summary>
        public static XmlElement Read(string xml, string rootName)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            try
            {
                var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                using (var reader = XmlReader.Create(new System.IO.StringReader(xml.Trim()), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                {
                    document.Load(reader);
                }

                XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
                if (document.DocumentElement.Name != rootName || signatures.Count != 1 || signatures[0].ParentNode != document.DocumentElement)
                {
                    return null;
                }

                var signedXml = new SignedXml(document);
                signedXml.LoadXml((XmlElement)signatures[0]);

                // One reference, to the whole document, so no part of it can be left unsigned.
                if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != string.Empty)
                {
                    return null;
                }

                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(PublicKey), out _);
                    return signedXml.CheckSignature(rsa) ? document.DocumentElement : null;
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is CryptographicException || ex is FormatException || ex is InvalidOperationException)
            {
                return null;
            }
        }
    }
}
