/*
 * Connects to the web service with the user name and password from the arguments, then reads
 * participants for the given number, the call history, a queue's voice messages and the
 * provisioned quick diallings, and prints each result. The connect status comes back through a
 * callback, and nothing else runs unless it equals the OK code. After connect, each service call
 * goes through Call, so each one is attempted at most twice. The first new voice message, if any,
 * is fetched, marked read and the queue listed again. Exit codes are 2 for too few arguments, 1
 * for a failed connect and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelroRa;

namespace RestClient
{
    /// <summary>
    /// The messenger's part (as 017's RESTWebservice does it): connect with user and password, then
    /// participants, call history, voice messages and provisioned quick diallings.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // BASE_URL, USER, PASSWORD and NUMBER are required; QUEUE_ID is optional and read only
            // at index 4.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: RestClient.exe BASE_URL USER PASSWORD NUMBER [QUEUE_ID]");
                return 2;
            }
            // GetAwaiter().GetResult() blocks Main until RunAsync finishes and rethrows its
            // exception itself rather than wrapped in an AggregateException.
            return RunAsync(args).GetAwaiter().GetResult();
        }

        private static async Task<int> RunAsync(string[] args)
        {
            Service service = new Service { BaseUrl = args[0], Username = args[1], Password = args[2] };
            // Stays -1 if the callback never runs, which fails the OK check below and ends with
            // exit code 1.
            int status = -1;
            await service.ConnectAsync((tokens, userdata, code) => status = code, null, null, "", null);
            Console.WriteLine("connect: " + status);
            if (status != Service.WEBSERVICE_RETURN_VALUE_CALL_OK)
            {
                return 1;
            }

            foreach (ParticipantResponse p in await Call(() => service.FindParticipantsAsync(args[3])))
            {
                Console.WriteLine("participant: " + p.FirstName + " " + p.LastName + " <" + p.ImAddress + "> " + string.Join(", ", p.Numbers.Select(n => n.Type + " " + n.Number)));
            }
            // The cast array holds every member of Anonymous, so the history is requested with all
            // of them.
            foreach (CallHistoryResponse c in await Call(() => service.GetCallHistoryAsync((Anonymous[])Enum.GetValues(typeof(Anonymous)), 0, 10)))
            {
                Console.WriteLine("call: " + c.Date + " " + c.Status + " " + c.Number + " " + c.Name + " read=" + c.Read);
            }

            // Without a fifth argument queue 1 is read; a non-numeric value makes int.Parse throw
            // a FormatException.
            int queueId = args.Length > 4 ? int.Parse(args[4]) : 1;
            ICollection<VoiceMessageResponse> messages = await Call(() => service.GetVoicemessagesAsync(queueId));
            Print(messages);
            // FirstOrDefault yields null when no message has NewMessage set, and the fetch, mark
            // and reprint below are skipped.
            VoiceMessageResponse first = messages.FirstOrDefault(m => m.NewMessage);
            if (first != null)
            {
                byte[] data = await Call(() => service.GetVoicemessageDataAsync(first.Id));
                Console.WriteLine("voice message " + first.Id + ": " + data.Length + " bytes; marking it read");
                // The lambda returns 0 only so that a call with no result fits Call's
                // Func<Task<T>>, which also gives it the single retry.
                await Call(async () => { await service.SetVoicemessageReadAsync(first.Id, true); return 0; });
                Print(await Call(() => service.GetVoicemessagesAsync(queueId)));
            }

            List<ProvisionedQuickDiallingRequest> speeddials = new List<ProvisionedQuickDiallingRequest>
            {
                new ProvisionedQuickDiallingRequest { ButtonId = 1, Caption = "Zentrale", PhoneNumber = args[3], Internal = true },
                new ProvisionedQuickDiallingRequest { ButtonId = 2, Caption = "Mailbox", PhoneNumber = "*98", DiallingNow = true }
            };
            // Wrapped like the read-marking call above; the read-back below shows what the service
            // holds after the save.
            await Call(async () => { await service.SaveProvisionedQuickDiallingsAsync(speeddials); return 0; });
            foreach (QuickDiallingResponse q in await Call(() => service.GetProvisionedQuickDiallingsAsync()))
            {
                Console.WriteLine("quick dialling " + q.ButtonId + ": " + q.Caption + " " + q.PhoneNumber + " email=" + q.EstimatedEmail);
            }
            return 0;
        }

        /// <summary>Repeats a call once after the service has renewed an expired access token.</summary>
        private static async Task<T> Call<T>(Func<Task<T>> call)
        {
            // Only a WebserviceException carrying the retry-needed code is caught; any other
            // exception passes straight to the caller.
            try
            {
                return await call();
            }
            catch (WebserviceException e) when (e.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
            {
                // The delegate runs again from the start, and a second failure of any kind
                // propagates unchanged.
                return await call();
            }
        }

        private static void Print(IEnumerable<VoiceMessageResponse> messages)
        {
            foreach (VoiceMessageResponse m in messages)
            {
                Console.WriteLine("voice message " + m.Id + ": " + m.OriginTime + " from " + m.CallerName + " " + m.CallerNumber + " " + m.Duration + " ms new=" + m.NewMessage);
            }
        }
    }
}
