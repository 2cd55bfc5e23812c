/*
 * Holds two lists of software entries, SoftWares and SoftMaxWares. Each entry has a checked flag,
 * a path and a name, all starting as false or empty.
 */
using System.Collections.Generic;

namespace RenderClient.Module
{
    public class SoftWareM
    {
        public List<SoftWareDetail> SoftWares { get { return _SoftWares; } set { _SoftWares = value; } }
        public List<SoftWareDetail> SoftMaxWares { get { return _SoftMaxWares; } set { _SoftMaxWares = value; } }
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them at once.
        /// </summary>
        private List<SoftWareDetail> _SoftWares = new List<SoftWareDetail>();
        private List<SoftWareDetail> _SoftMaxWares = new List<SoftWareDetail>();
    }
    public class SoftWareDetail
    {
        public bool ischeck { get { return _ischeck; } set { _ischeck = value; } }
        private bool _ischeck = false;
        public string path { get { return _path; } set { _path = value; } }
        private string _path = "";
        public string name { get { return _name; } set { _name = value; } }
        private string _name = "";
    }
}
