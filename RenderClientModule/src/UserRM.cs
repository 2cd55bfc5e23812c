/*
 * Nested data classes with no behaviour: UserRM holds LIST, which holds People, which holds
 * Contact. Every string defaults to "" and every nested object to a new instance, so a fresh
 * UserRM can be walked as LIST.People.Contact.email without null checks until a setter assigns
 * null.
 */
using System.Web.Script.Serialization;

namespace RenderClient.Module
{
    public class UserRM
    {
        private UserRMResult _LIST = new UserRMResult();
        /// <summary>
        /// The setter replaces the default instance outright, and it accepts null as well.
        /// </summary>
        public UserRMResult LIST
        {
            get { return _LIST; }
            set { _LIST = value; }
        }
    }

    public class UserRMResult
    {
        /// <summary>
        /// Created up front so that People is never null on a new object; assigning null through
        /// the setter breaks the chain down to Contact.
        /// </summary>
        private UserRMPeopleResult _People = new UserRMPeopleResult();
        public UserRMPeopleResult People
        {
            get { return _People; }
            set { _People = value; }
        }
    }

    public class UserRMPeopleResult
    {
        private string _id = "";
        private string _peopledm = "";
        private string _peoplename = "";
        /// <summary>
        /// createdate is kept as text here and in the contact object. No date parsing takes place,
        /// and the two values are independent.
        /// </summary>
        private string _createdate = "";
        private UserRMContactResult _Contact = new UserRMContactResult();

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string peopledm
        {
            get { return _peopledm; }
            set { _peopledm = value; }
        }
        public string peoplename
        {
            get { return _peoplename; }
            set { _peoplename = value; }
        }
        public string createdate
        {
            get { return _createdate; }
            set { _createdate = value; }
        }
        public UserRMContactResult Contact
        {
            get { return _Contact; }
            set { _Contact = value; }
        }
    }

    public class UserRMContactResult
    {
        /// <summary>
        /// All twelve contact values are plain strings, including peopleid, which no code here ties
        /// to People.id.
        /// </summary>
        private string _uid = "";
        private string _peopleid = "";
        private string _username = "";
        private string _city = "";
        private string _tel = "";
        private string _email = "";
        private string _title = "";
        private string _company = "";
        private string _displayname = "";
        private string _createdate = "";
        private string _sex = "";
        private string _avtor = "";

        public string uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public string peopleid
        {
            get { return _peopleid; }
            set { _peopleid = value; }
        }
        public string username
        {
            get { return _username; }
            set { _username = value; }
        }
        public string city
        {
            get { return _city; }
            set { _city = value; }
        }
        public string tel
        {
            get { return _tel; }
            set { _tel = value; }
        }
        public string email
        {
            get { return _email; }
            set { _email = value; }
        }
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string company
        {
            get { return _company; }
            set { _company = value; }
        }
        public string displayname
        {
            get { return _displayname; }
            set { _displayname = value; }
        }
        public string createdate
        {
            get { return _createdate; }
            set { _createdate = value; }
        }
        public string sex
        {
            get { return _sex; }
            set { _sex = value; }
        }
        public string avtor
        {
            get { return _avtor; }
            set { _avtor = value; }
        }
    }
}
