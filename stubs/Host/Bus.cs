// Stand-in for the host's service bus (log, audit trail, site access, data access), its request
// authorization (CRAM), its dashboard rows (CDM), its review hub and its notification web service.
namespace SecondOpinion
{
    using System.Linq;
    using log4net;

    public class AuditParams
    {
        public string Action { get; set; }
        public string Source { get; set; }
        public int CUID { get; set; }
        public string CUUsername { get; set; }
        public int SiteID { get; set; }
        public string SiteName { get; set; }
        public int PatientID { get; set; }
        public string PatientVisibleID { get; set; }
        public int ReferralID { get; set; }
        public string ReferralVisibleID { get; set; }
        public string ObjectType { get; set; }
        public int ObjectID { get; set; }
        public string ObjectAddtnl { get; set; }
    }

    public interface ISecondOpinionBus
    {
        /// <summary>
        /// The session the calls belong to; the REST API names it by the caller's AuthToken.
        /// </summary>
        string SessionName { get; set; }
        ILog Log { get; }
        Dal Dal { get; }
        void AuditEntry(AuditParams auditParams);
        bool UserHasAccessToSite(User user, Site site, bool skipCheck);
    }

    public class SecondOpinionBus : ISecondOpinionBus
    {
        public static readonly SecondOpinionBus Instance = new SecondOpinionBus();

        /// <summary>
        /// The log goes to the console (the server's output).
        /// </summary>
        static SecondOpinionBus()
        {
            log4net.Config.BasicConfigurator.Configure();
        }

        public string SessionName { get; set; }

        public ILog Log { get; } = LogManager.GetLogger(typeof(SecondOpinionBus));

        public Dal Dal { get; } = new Dal();

        /// <summary>
        /// Writes one line of the audit trail to the log.
        /// </summary>
        public void AuditEntry(AuditParams a)
        {
            Log.Info("Audit: " + a.Action + " " + a.ObjectType + " " + a.ObjectID + " (" + a.ObjectAddtnl + ") by " + a.CUUsername +
                " from " + a.Source + "; site " + a.SiteName + ", patient " + a.PatientVisibleID + ", referral " + a.ReferralVisibleID);
        }

        public bool UserHasAccessToSite(User user, Site site, bool skipCheck)
        {
            return skipCheck || user.Sites.Contains(site);
        }
    }

    public class Dal
    {
        public User GetUserByUserID(int userID)
        {
            using (var uow = new UnitOfWorkScope()) return uow.DbContext.Users.FirstOrDefault(u => u.UserID == userID);
        }
    }
}

namespace SecondOpinion.RESTApi.v1
{
    using System.Linq;

    public static class CRAM
    {
        /// <summary>
        /// The user that the token was given to, or null.
        /// </summary>
        public static User Auth(string authToken, UnitOfWorkScope uow)
        {
            if (string.IsNullOrEmpty(authToken)) return null;
            return uow.DbContext.Users.FirstOrDefault(u => u.AuthToken == authToken);
        }
    }
}

namespace SecondOpinion.Dashboard
{
    /// <summary>
    /// Rows of the dashboard tabs: WRIHC (the author's referrals), WRATM/PR/UR (the specialists').
    /// </summary>
    public static class CDM
    {
        public static object newRowForWRIHC(Referral r, bool highlight, User user)
        {
            return Row(r, highlight);
        }

        public static object newRowForWRATM_PR_UR(Referral r, User user)
        {
            return Row(r, false);
        }

        static object Row(Referral r, bool highlight)
        {
            return new
            {
                r.ReferralID, r.SecondaryID, r.Summary, r.Urgency, PatientVisibleID = r.Patient.VisibleID,
                Specialty = r.Specialty == null ? "" : r.Specialty.Name, Author = r.Author.UserName, Highlight = highlight
            };
        }
    }
}

namespace SecondOpinion.SignalRHubs
{
    /// <summary>
    /// The hub that tells browsers to refresh a site, patient or referral.
    /// </summary>
    public class ReviewHub : Microsoft.AspNet.SignalR.Hub
    {
    }
}

namespace SecondOpinion.ws
{
    /// <summary>
    /// The host's utility web service.
    /// </summary>
    public class utility
    {
        public class NotificationsRequest
        {
            public string Type { get; set; }
            public int ObjectID { get; set; }
            public string AuthToken { get; set; }
        }

        /// <summary>
        /// No SMS gateway is reachable here: the notification is written to the log and taken as sent.
        /// </summary>
        public bool sendNotifications(NotificationsRequest request)
        {
            SecondOpinionBus.Instance.Log.Info("Notification " + request.Type + " for " + request.ObjectID);
            return true;
        }
    }
}
