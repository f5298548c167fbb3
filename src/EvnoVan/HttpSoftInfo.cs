/*
 * Plain field-only records for a paged list of software entries and a separate usage record.
 * HttpSoftInfo carries a status code, a message, a time and an HttpSoftInfoData page, and that
 * page holds HttpSoftInfoRows. Every field starts with a value, so a new instance never holds a
 * null string or list.
 */
using Microsoft.Win32;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace EvnoVan
{
    public class HttpSoftInfo
    {
        /// <summary>
        /// Defaults to 1, not 0, until it is set.
        /// </summary>
        public int code = 1;
        public string msg = "";
        public string time = "";
        public HttpSoftInfoData data = new HttpSoftInfoData();
    }

    public class HttpSoftInfoData
    {
        public int total = 0;
        public int per_page = 0;
        public int current_page = 0;
        public int last_page = 0;
        /// <summary>
        /// Starts as an empty list, so a page with no entries can be enumerated without a null
        /// check.
        /// </summary>
        public List<HttpSoftInfoRows> rows = new List<HttpSoftInfoRows>();
    }

    public class HttpSoftInfoRows
    {
        public int id = 0;
        public int adwidth = 0;
        public int adheight = 0;
        public string title = "";
        public string active = "";
        public string softversion = "";
        public string firmversion = "";
        public string adimages = "";
        public string adlinks = "";
        public string notices = "";
        public string noticelinks = "";

    }

    public class HttpSoftUseDef
    {
        public int createtime = 0;
        public int holdtim = 0;
        public int ut = 0;
        public string ip = "";
        public string title = "";
        public string actived = "";
        public string softversion = "";
        public string firmversion = "";
        public string osversion = "";
        public string eventtrackjson = "";
    }

}
