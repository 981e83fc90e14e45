using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using TeamSIPHelper;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;
using NotConnectedException = XMPPService.NotConnectedException;

namespace XMPPMessenger.Model {
    /// <summary>
    /// Klasse die alle Funktionen zur Verwaltung der Roster enthält.
    /// </summary>
    public class RosterManager {
        #region log4net
        /// <summary>log4net logger</summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// Applicationbase-Objekt
        /// </summary>
        private readonly ApplicationBase applicationBase;

        private static SemaphoreSlim subscriptionMutex = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="applicationBase">Applicationbase-Objekt</param>
        public RosterManager(ApplicationBase applicationBase) {
            this.applicationBase = applicationBase;
        }

        #region public
        public static string GetTextForSubscriptionType(int subscriptionType) {
            switch (subscriptionType) {
                case (int)RosterStates.SubscriptionType.None:
                    return Language.GetString("Roster_Subscription_Type_None");
                case (int)RosterStates.SubscriptionType.NoneOut:
                    return Language.GetString("Roster_Subscription_Type_NoneOut");
                case (int)RosterStates.SubscriptionType.NoneIn:
                    return Language.GetString("Roster_Subscription_Type_NoneIn");
                case (int)RosterStates.SubscriptionType.NoneOutIn:
                    return Language.GetString("Roster_Subscription_Type_NoneOutIn");
                case (int)RosterStates.SubscriptionType.To:
                    return Language.GetString("Roster_Subscription_Type_To");
                case (int)RosterStates.SubscriptionType.ToIn:
                    return Language.GetString("Roster_Subscription_Type_ToIn");
                case (int)RosterStates.SubscriptionType.From:
                    return Language.GetString("Roster_Subscription_Type_From");
                case (int)RosterStates.SubscriptionType.FromOut:
                    return Language.GetString("Roster_Subscription_Type_FromOut");
                case (int)RosterStates.SubscriptionType.Both:
                    return Language.GetString("Roster_Subscription_Type_Both");
                default:
                    return Language.GetString("Roster_Subscription_Type_Unknown");
            }
        }

        public async Task SubscribeAsync(Jid otherParty, string name) {
            if (otherParty.IsValid()) {
                try {
                    await applicationBase.XMPP.SubscribeToRosterAsync(otherParty, name);
                    SaveRosterItem(new XMPPMessenger.Model.DTO.RosterItem(otherParty.Bare, name, -1, true));
                } catch (NotConnectedException) {
                }
            }
        }

        public async Task SubscribeAsync(HashSet<Jid> others) {
            foreach (Jid other in others) {
                if (other.IsValid()) {
                    await SubscribeAsync(other, string.Empty);
                }
            }
        }

        public async Task SubscribeAllSpeeddialsAsync(bool force = false) {
            await subscriptionMutex.WaitAsync();
            try {
                log.Debug("force = " + Convert.ToString(force));

                List<Kurzwahl> kurzwahlen = await applicationBase.SpeeddialHandler.GetSpeeddialsAsync(false);
                if (kurzwahlen == null) {
                    return;
                }

                foreach (Kurzwahl kurzwahl in kurzwahlen) {
                    if (!string.IsNullOrWhiteSpace(kurzwahl.Jid)) {
                        if (force || !HasInitialSubscriptionDone(kurzwahl.JidJid.Bare)) {
                            await SubscribeAsync(kurzwahl.JidJid, string.Empty);
                        }
                    }
                }

                List<string> roster = await applicationBase.XMPP.GetRosterAsync();
                if (roster != null) {
                    foreach (Kurzwahl kurzwahl in kurzwahlen) {
                        if (!string.IsNullOrWhiteSpace(kurzwahl.Jid)) {
                            if (!roster.Contains(kurzwahl.JidJid.Bare)) {
                                await SubscribeAsync(kurzwahl.JidJid, string.Empty);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                log.Error("SubscribeAllSpeeddialsAsync", e);
            } finally {
                subscriptionMutex.Release();
            }
        }
        #endregion

        #region private
        private bool HasInitialSubscriptionDone(string jid) {
            bool done = false;
            using (SQLite.SQLiteEntities context = new SQLite.SQLiteEntities()) {
                using (var transactionContext = context.Database.BeginTransaction()) {
                    try {
                        SQLite.RosterItem sqliteRosterItem = context.RosterItems.Where(s => s.Jid == jid).FirstOrDefault();
                        if (sqliteRosterItem != null) {
                            done = sqliteRosterItem.InitialSubscriptionDone > 0;
                        }

                        transactionContext.Commit();
                    } catch (Exception e) {
                        transactionContext.Rollback();
                        log.Error("", e);
                    }
                }
            }

            log.Debug(jid + ": " + Convert.ToString(done));
            return done;
        }

        private void SaveRosterItem(XMPPMessenger.Model.DTO.RosterItem rosterItem) {
            using (SQLite.SQLiteEntities context = new SQLite.SQLiteEntities()) {
                using (var transactionContext = context.Database.BeginTransaction()) {
                    try {
                        SQLite.RosterItem sqliteRosterItem = context.RosterItems.Where(s => s.Jid == rosterItem.Jid).FirstOrDefault();
                        if (sqliteRosterItem != null) {
                            PopulateRosterItem(sqliteRosterItem, rosterItem);
                        } else {
                            sqliteRosterItem = new SQLite.RosterItem();
                            PopulateRosterItem(sqliteRosterItem, rosterItem);
                            context.RosterItems.Add(sqliteRosterItem);
                        }

                        context.SaveChanges();
                        transactionContext.Commit();
                    } catch (Exception e) {
                        transactionContext.Rollback();
                        log.Error("", e);
                    }
                }
            }
        }

        private void PopulateRosterItem(SQLite.RosterItem sqliteRosterItem, XMPPMessenger.Model.DTO.RosterItem rosterItem) {
            sqliteRosterItem.SubscriptionState = rosterItem.SubscriptionType;
            sqliteRosterItem.InitialSubscriptionDone = rosterItem.InitialSubscriptionDone ? 1 : 0;
            sqliteRosterItem.Name = rosterItem.Name;
            sqliteRosterItem.Jid = rosterItem.Jid;
        }
        #endregion
    }
}
