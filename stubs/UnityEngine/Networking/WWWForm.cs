// Stand-in for Unity's WWWForm: fields and binary data sent as a multipart/form-data body.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly string _boundary = Guid.NewGuid().ToString("N");
		private readonly MemoryStream _body = new MemoryStream();

		public void AddField(string fieldName, string value)
		{
			AddPart("Content-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + fieldName + "\"", Encoding.UTF8.GetBytes(value));
		}

		/// <summary>Sent as a file part named fieldName.dat, as Unity does when no file name is given.</summary>
		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddPart("Content-Type: application/octet-stream\r\nContent-disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fieldName + ".dat\"", contents);
		}

		private void AddPart(string headers, byte[] contents)
		{
			Write("--" + _boundary + "\r\n" + headers + "\r\n\r\n");
			_body.Write(contents, 0, contents.Length);
			Write("\r\n");
		}

		private void Write(string text)
		{
			var bytes = Encoding.UTF8.GetBytes(text);
			_body.Write(bytes, 0, bytes.Length);
		}

		internal HttpContent ToContent()
		{
			var content = new ByteArrayContent(_body.ToArray().Concat(Encoding.UTF8.GetBytes("--" + _boundary + "--\r\n")).ToArray());
			content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + _boundary);
			return content;
		}
	}
}
