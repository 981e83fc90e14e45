using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model {
    /// <summary>
    /// Klasse mit Methoden für die Kurzwahlverwaltung
    /// </summary>
    public class SpeeddialHandler {
        #region log4net
        /// <summary>log4net logger</summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// ApplicationBase-Objekt
        /// </summary>
        private readonly ApplicationBase applicationBase;

        /// <summary>
        /// Mutex
        /// </summary>
        private static readonly SemaphoreSlim mutex = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Liste mit den aktuellen Kurzwahlen
        /// </summary>
        private readonly List<Kurzwahl> speeddials = new List<Kurzwahl>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="applicationBase">ApplicationBase-Objekt</param>
        public SpeeddialHandler(ApplicationBase applicationBase) {
            this.applicationBase = applicationBase;

            this.applicationBase.EVENTS.SpeeddialUpdate += OnSpeeddialUpdate;
        }

        public async Task<List<Kurzwahl>> GetSpeeddialsAsync(bool withPlaceholders) {
            await mutex.WaitAsync();
            List<Kurzwahl> quickdiallings = null;
            try {
                speeddials.Clear();
                var result = await ((App)System.Windows.Application.Current)?.Container.GetInstance<IWebservice>().GetProvisionedQuickdiallingsAsync(applicationBase.ApplicationShutdowncancellationToken, false);
                if (result == null) {
                    return null;
                }

                int counter = 0;
                foreach (Kurzwahl kurzwahl in result) {
                    if (withPlaceholders) {
                        counter++;
                        int id = kurzwahl.Id;
                        if (id > counter) {
                            for (int i = 0; i < (id - counter); i++) {
                                Kurzwahl kurzwahlTmp = new Kurzwahl();
                                kurzwahlTmp.Platzhalter = true;
                                kurzwahlTmp.Id = counter + i;
                                speeddials.Add(kurzwahlTmp);
                            }
                            counter = id;
                        }
                    }

                    speeddials.Add(kurzwahl);
                }
                quickdiallings = new List<Kurzwahl>(speeddials);
            } finally {
                mutex.Release();
            }

            return quickdiallings;
        }

        public async Task<Kurzwahl> GetSpeeddialAsync(int id) {
            await mutex.WaitAsync();
            try {
                foreach (Kurzwahl kurzwahl in speeddials) {
                    if (kurzwahl.Id == id) {
                        return kurzwahl;
                    }
                }
            } finally {
                mutex.Release();
            }

            return null;
        }

        private async void OnSpeeddialUpdate(object sender, AppEvents.SpeeddialUpdateEventArgs args) {
            Kurzwahl speeddial = await GetSpeeddialAsync(args.Id);
            if (speeddial != null) {
                if (string.IsNullOrWhiteSpace(args.Label)) {
                    await SpeeddialEdited(speeddial, null);
                    await speeddial.ClearAsync();
                } else {
                    var oldJid = speeddial.Jid;
                    speeddial.Nummer = args.Number;
                    speeddial.Bezeichnung = args.Label;
                    speeddial.Intern = args.Intern;
                    speeddial.Dialnow = args.Dialnow;
                    await speeddial.SetJidAsync(args.Jid);
                    if (oldJid != null && oldJid != speeddial.Jid) {
                        await applicationBase.XMPP.RemoveFromRosterAsync(Utils.CreateJid(oldJid));
                    }
                    await SpeeddialEdited(null, speeddial);
                }
                await speeddial.SaveAsync();
            }
        }

        public async Task SpeeddialEdited(Kurzwahl oldSpeeddial, Kurzwahl newSpeeddial) {
            if (newSpeeddial == null) {
                await applicationBase.XMPP.RemoveFromRosterAsync(Utils.CreateJid(oldSpeeddial.Jid));
            } else if (oldSpeeddial?.Jid != newSpeeddial.Jid) {
                if (oldSpeeddial != null) {
                    await applicationBase.XMPP.RemoveFromRosterAsync(Utils.CreateJid(oldSpeeddial.Jid));
                }
                await applicationBase.RosterManager.SubscribeAsync(Utils.CreateJid(newSpeeddial.Jid), string.Empty);
            }
        }
    }
}
