/*
 * Holds three strings, user, pwd and timestamp, nested under an AccountInfo property. Each field
 * starts as "" or a new instance, so the object has no nulls until a setter assigns one.
 */
using System.Web.Script.Serialization;

namespace RenderClient.Module
{
    /// <summary>
    /// 登陆用实体类
    /// </summary>
    public class CreateTokenM
    {
        /// <summary>
        /// Created up front so that AccountInfo can be read without a null check.
        /// </summary>
        private AccountInfo _AccountInfo = new AccountInfo();
        public AccountInfo AccountInfo
        {
            get { return _AccountInfo; }
            set { _AccountInfo = value; }
        }

    }


    /// <summary>
    /// 登陆用实体类
    /// </summary>
    public class AccountInfo
    {
        #region
        private string _user = "";
        public string user
        {
            get { return _user; }
            set { _user = value; }
        }

        private string _pwd = "";
        public string pwd
        {
            get { return _pwd; }
            set { _pwd = value; }
        }

        private string _timestamp = "";
        public string timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }
        #endregion
    }
}
