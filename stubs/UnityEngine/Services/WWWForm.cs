// Engine stand-in: WWWForm (urlencoded fields, or multipart once binary data is added). Not Unity's code; only what the game's scripts use.
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The body is built with .NET content classes. The data and headers members rebuild it on
    /// every read, so a multipart boundary can differ between reads and from the body actually
    /// sent.
    /// </summary>
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        internal readonly List<BinaryField> m_files = new List<BinaryField>();

        internal sealed class BinaryField
        {
            public string Name, FileName, MimeType;
            public byte[] Data;
        }

        public WWWForm() { }

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_files.Add(new BinaryField { Name = fieldName, Data = contents ?? new byte[0], FileName = fileName, MimeType = mimeType });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, null, null);
        }

        // The request body as it will be sent.
        public byte[] data
        {
            get { return Content().ReadAsByteArrayAsync().GetAwaiter().GetResult(); }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = Content().Headers.ContentType.ToString();
                return h;
            }
        }

        internal HttpContent Content()
        {
            if (m_files.Count == 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
                }
                return new StringContent(sb.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
            }
            MultipartFormDataContent multi = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in m_fields)
            {
                multi.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            }
            foreach (BinaryField b in m_files)
            {
                ByteArrayContent c = new ByteArrayContent(b.Data);
                c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(b.MimeType ?? "application/octet-stream");
                multi.Add(c, b.Name, b.FileName ?? "file.dat");
            }
            return multi;
        }
    }
}
