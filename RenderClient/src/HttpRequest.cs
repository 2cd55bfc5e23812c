using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace RenderClient
{
    /// <summary>
    /// HTTP请求帮助类. Every method returns the reply body; on a failed call each returns the
    /// value its callers test for.
    /// </summary>
    public class HttpRequest
    {
        /// <summary>
        /// 发送JSON请求, "err" when the call fails.
        /// </summary>
        public string Invoke(string method, string url, string data, int timeout = 100000)
        {
            try
            {
                return Send(method, url, "application/json", Encoding.UTF8.GetBytes(data ?? ""), timeout, null, null);
            }
            catch (Exception)
            {
                return constValue.err;
            }
        }

        /// <summary>
        /// 接口查询. For GET data is appended to the url; for POST and DELETE it is the JSON body.
        /// The token and userid go as headers. Null when the call fails or the server refuses it.
        /// </summary>
        public string GetQueryList(string url, RestSharp.Method method, string data, string token, string userId)
        {
            try
            {
                if (method == RestSharp.Method.GET)
                {
                    return Send("GET", url + data, null, null, 100000, token, userId);
                }
                return Send(method.ToString(), url, "application/json", Encoding.UTF8.GetBytes(data ?? ""), 100000, token, userId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 表单提交, "" when the call fails.
        /// </summary>
        public string PostMessage(string url, NameValueCollection form)
        {
            try
            {
                return Send("POST", url, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(ToQuery(form)), 100000, null, null);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 上传完成的表单提交, "" when the call fails.
        /// </summary>
        public string NewPostMessage(string url, NameValueCollection form)
        {
            return PostMessage(url, form);
        }

        /// <summary>
        /// 以multipart/form-data上传文件及表单字段, "" when the call fails.
        /// </summary>
        public string UploadFiles(string url, UploadFile[] files, NameValueCollection form)
        {
            try
            {
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                using (MemoryStream body = new MemoryStream())
                {
                    foreach (string key in form.AllKeys)
                    {
                        Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"\r\n\r\n" + form[key] + "\r\n");
                    }
                    foreach (UploadFile file in files)
                    {
                        Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Name + "\"; filename=\"" + file.Filename + "\"\r\nContent-Type: " + file.ContentType + "\r\n\r\n");
                        file.Stream.CopyTo(body);
                        Write(body, "\r\n");
                    }
                    Write(body, "--" + boundary + "--\r\n");
                    return Send("POST", url, "multipart/form-data; boundary=" + boundary, body.ToArray(), 100000, null, null);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string ToQuery(NameValueCollection form)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string key in form.AllKeys)
            {
                sb.Append(sb.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(key)).Append("=").Append(HttpUtility.UrlEncode(form[key]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sends the request and returns the body of a successful reply; a refused or failed call
        /// throws.
        /// </summary>
        private static string Send(string method, string url, string contentType, byte[] body, int timeout, string token, string userId)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = timeout;
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Add("token", token);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                request.Headers.Add("userid", userId);
            }
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
