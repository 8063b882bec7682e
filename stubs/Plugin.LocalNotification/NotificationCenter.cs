// Stand-in for the Plugin.LocalNotification package: keeps every request shown, in order (Shown),
// and a tray by NotificationId where a later request replaces an earlier one with the same id
// (Tray), and tells the phone of each as it is shown (Notified). Clear() empties both.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ReturningData { get; set; }
    }

    public class NotificationCenter
    {
        public static NotificationCenter Current { get; } = new NotificationCenter();

        readonly object gate = new object();
        readonly List<NotificationRequest> shown = new List<NotificationRequest>();
        readonly Dictionary<int, NotificationRequest> tray = new Dictionary<int, NotificationRequest>();

        public IReadOnlyList<NotificationRequest> Shown
        {
            get { lock (gate) { return shown.ToList(); } }
        }

        public IReadOnlyCollection<NotificationRequest> Tray
        {
            get { lock (gate) { return tray.Values.ToList(); } }
        }

        public event Action<NotificationRequest> Notified;

        public void Show(NotificationRequest request)
        {
            lock (gate)
            {
                shown.Add(request);
                tray[request.NotificationId] = request;
            }
            Notified?.Invoke(request);
        }

        public void Clear()
        {
            lock (gate)
            {
                shown.Clear();
                tray.Clear();
            }
        }
    }
}
