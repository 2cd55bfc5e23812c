/*
 * Gets and checks the session credentials kept in UserMcs. CreateToken posts the stored user id
 * and password as a JSON body to the token endpoint, then keeps the returned token and username in
 * UserMcs so later requests can send them as headers. CheckToken posts the same credentials to the
 * check endpoint and accepts only the exact reply "valid".
 */
using System;
using System.Windows.Forms;
using System.Collections;
using static RenderClient.ComMethods;

using ICSharpCode.SharpZipLib.Zip;
using RenderClient.Module;

namespace RenderClient
{
    public class Billing: Pmanager
    {
        private ComMethods cm = new ComMethods();

        /// <summary>
        /// token获取
        /// </summary>
        public override void CreateToken()
        {
            // A failed request or an unreadable reply gives a null Hashtable from
            // ScriptDeserialize. Indexing it then throws, and the catch clears the token.
            try
            {
                var client = new RestSharp.RestClient(constValue.DedLine + constValue.getToken);
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                request.AddParameter("aa", this.cm.ScriptSerialize(new { username = UserMcs.userId, password = UserMcs.pwd, uclient = "draderia" }), RestSharp.ParameterType.RequestBody);
                RestSharp.IRestResponse response = client.Execute(request);
                ComMethods cm = new ComMethods();
                Hashtable ht = cm.ScriptDeserialize<Hashtable>(response.Content);
                UserMcs.token = Convert.ToString(ht["token"]);
                // The user id is replaced by the server's username, so a reply without that key
                // leaves userId null.
                UserMcs.userId = ht["username"]?.ToString();   //这里更改为接口反馈情况
            }
            catch(Exception e)
            {
                MessageBox.Show("获取token失败："+e.Message);
                UserMcs.token = null;
            }
        }

        public override bool CheckToken()
        {
            HttpRequest hr = new HttpRequest();
            TokenCheckRM tm = new TokenCheckRM();
            string url = constValue.DedLine + constValue.checkToken;
            string body = cm.ScriptSerialize(new { username = UserMcs.userId, password = UserMcs.pwd, uclient = "draderia" });
            string reply = hr.Invoke("POST",url,body,5000);
            try
            {
                // Any reply other than exactly "valid", including an empty one, returns false.
                if(!string.IsNullOrEmpty(reply) && reply.Equals("valid"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception e)
            {
                return false;
            }
        }
    }
}
