// Stand-in for Mindscape.Raygun4Net, the client of a crash-reporting service, which no registry
// serves. It is a plain stand-in: no report leaves this machine. Each report is written to the
// trace listeners (the exception, its tags, its custom data and the user), so that what would have
// been sent can still be seen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public RaygunClient(string apiKey)
        {
        }

        public string User { get; set; }

        public void Send(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            string user = User;
            string tagText = tags == null ? string.Empty : string.Join(",", tags);
            string dataText = userCustomData == null
                ? string.Empty
                : string.Join(";", userCustomData.Cast<DictionaryEntry>().Select(entry => entry.Key + "=" + entry.Value));
            Trace.WriteLine("Crash report (not sent): user=" + user + " tags=" + tagText + " data=" + dataText + Environment.NewLine + exception);
        }

        public void SendInBackground(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            Task.Run(() => Send(exception, tags, userCustomData));
        }
    }
}
