using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Extension helpers
    /// </summary>
    public static class Extensions
    {
        /// <summary>Waits for the task and returns its result</summary>
        public static T GetAsyncResult<T>(this Task<T> task, bool continueOnCapturedContext)
        {
            // Blocks until the task ends. A failure is rethrown as the task's own exception, not
            // wrapped in AggregateException.
            return task.ConfigureAwait(continueOnCapturedContext).GetAwaiter().GetResult();
        }

        /// <summary>True when the value equals one of the values</summary>
        public static bool EqualsAny<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }

    /// <summary>
    /// Constants of the running application
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>Session id of the running process</summary>
        public static int SessionId { get; } = Process.GetCurrentProcess().SessionId;
    }

    /// <summary>
    /// Keeps the jobs in progress
    /// </summary>
    public static class HandlerUtilities
    {
        /// <summary>For each response message, the request id of the job that waits for it</summary>
        public static ConcurrentDictionary<EApiMessageId, string> JobDetailsInProgress { get; } = new ConcurrentDictionary<EApiMessageId, string>();

        /// <summary>Request id of the job that waits for the message, or an empty string</summary>
        public static string GetRequestIdFromJobDetails(EApiMessageId messageId)
        {
            return JobDetailsInProgress.TryGetValue(messageId, out string requestId) ? requestId : string.Empty;
        }

        /// <summary>Message id of the running job whose name contains the word, or null</summary>
        public static EApiMessageId? GetMessageIdFromJobDetailsInProgress(string word)
        {
            // The match is a case-insensitive substring of the enum name, and key order is
            // unspecified, so with several matches any one may come back. The cast to nullable
            // makes no match give null instead of the enum's default value.
            return JobDetailsInProgress.Keys.Where(id => id.ToString().Contains(word, StringComparison.OrdinalIgnoreCase)).Cast<EApiMessageId?>().FirstOrDefault();
        }
    }
}
