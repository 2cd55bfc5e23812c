/*
 * Holds one account's identity, status, balances, contact details and auth parameters as string
 * properties with plain get and set, with no validation, conversion or other logic.
 */
using System.Web.Script.Serialization;

namespace RenderClient.Module
{
    /// <summary>
    /// Every field starts as an empty string, so a new instance returns "" rather than null from
    /// each property until a value is assigned.
    /// </summary>
    public class UserAccountData
    {
        private string _uuid = "";
        private string _accountNum = "";
        private string _userUuid = "";
        private string _state = "";
        /// <summary>
        /// Both times are kept as text in whatever format the caller supplies, and nothing checks
        /// that destoryTime follows createTime.
        /// </summary>
        private string _createTime = "";
        private string _destoryTime = "";
        /// <summary>
        /// Balances and times are plain strings; nothing here parses or checks them, so callers
        /// must convert them and handle non-numeric text themselves.
        /// </summary>
        private string _balance = "";
        private string _userName = "";
        private string _userAddress = "";
        private string _userTelphone = "";
        private string _userEmail = "";
        private string _authParams = "";
        private string _productType = "";
        /// <summary>
        /// A second balance, kept apart from _balance; nothing here relates the two or converts
        /// either.
        /// </summary>
        private string _quantumcoinsBalance = "";

        /// <summary>
        /// Assigning null through any setter stores null, so the property then returns null instead
        /// of the initial empty string.
        /// </summary>
        public string uuid
        {
            get { return _uuid; } set { _uuid = value; }
        }

        public string accountNum
        {
            get { return _accountNum; }
            set { _accountNum = value; }
        }

        /// <summary>
        /// userUuid is stored independently of uuid; nothing here ties the two together or checks
        /// either for a value.
        /// </summary>
        public string userUuid
        {
            get { return _userUuid; }
            set { _userUuid = value; }
        }

        /// <summary>
        /// Any text is accepted as state; no fixed set of values is enforced here.
        /// </summary>
        public string state
        {
            get { return _state; }
            set { _state = value; }
        }
        public string createTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        public string destoryTime
        {
            get { return _destoryTime; }
            set { _destoryTime = value; }
        }
        public string balance
        {
            get { return _balance; }
            set { _balance = value; }
        }
        public string userName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        public string userAddress
        {
            get { return _userAddress; }
            set { _userAddress = value; }
        }
        /// <summary>
        /// Telephone and email are stored as given, with no format check.
        /// </summary>
        public string userTelphone
        {
            get { return _userTelphone; }
            set { _userTelphone = value; }
        }
        public string userEmail
        {
            get { return _userEmail; }
            set { _userEmail = value; }
        }
        /// <summary>
        /// authParams is held as one opaque string and returned unchanged.
        /// </summary>
        public string authParams
        {
            get { return _authParams; }
            set { _authParams = value; }
        }
        public string productType
        {
            get { return _productType ; }
            set { _productType = value; }
        }

        public string quantumcoinsBalance
        {
            get { return _quantumcoinsBalance; }
            set { _quantumcoinsBalance = value; }
        }
    }
}
