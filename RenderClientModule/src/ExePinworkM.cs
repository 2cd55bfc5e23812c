/*
 * Carries four strings, type, username, password and filepath, with no behaviour; each starts as
 * "", so a new instance never exposes null.
 */
using System.Web.Script.Serialization;

namespace RenderClient.Module
{
    public class ExePinworkM
    {
        private string _type = "";
        /// <summary>
        /// The setters store any value as given, including null.
        /// </summary>
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }

        private string _username = "";
        public string username
        {
            get { return _username; }
            set { _username = value; }
        }

        private string _password = "";
        public string password
        {
            get { return _password; }
            set { _password = value; }
        }

        private string _filepath = "";
        public string filepath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }
    }
}
