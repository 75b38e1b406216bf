// Stand-in for the phone's launchers: Show prints what the phone would open.
using Microsoft.Phone.Host;

namespace Microsoft.Phone.Tasks
{
    /// <summary>
    /// Show only prints, and the app stays active; on the phone, the app is deactivated.
    /// </summary>
    public sealed class SmsComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }
        public void Show() { PhoneHost.Print("[sms] to=" + To + " body=" + Body); }
    }

    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }
        public void Show() { PhoneHost.Print("[call] number=" + PhoneNumber); }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show() { PhoneHost.Print("[email] to=" + To + " subject=" + Subject + " body=" + Body); }
    }
}
