using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Common.KeyValueOnlineStorage
{
    /// <summary>
    /// Keeps string values online under a key, over HTTP at the address in the KEY_VALUE_STORE_URL
    /// setting; callbacks run on the main thread with whether the call succeeded and the value.
    /// </summary>
    public static class KeyValueService
    {
        public const string URL_SETTING = "KEY_VALUE_STORE_URL";

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public static void SetValueAsync(string key, string value, Action<bool, string> callback)
        {
            Send(key, () => client.PutAsync(Address(key), new StringContent(value ?? string.Empty, Encoding.UTF8, "application/json")), callback);
        }

        public static void GetValueAsync(string key, Action<bool, string> callback)
        {
            Send(key, () => client.GetAsync(Address(key)), callback);
        }

        private static string Address(string key)
        {
            return Environment.GetEnvironmentVariable(URL_SETTING).TrimEnd('/') + "/values/" + Uri.EscapeDataString(key);
        }

        private static void Send(string key, Func<Task<HttpResponseMessage>> request, Action<bool, string> callback)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(URL_SETTING)) || string.IsNullOrEmpty(key))
            {
                UniRx.Scheduler.MainThread.Schedule(() => callback(false, "The online storage isn't set."));
                return;
            }

            Task.Run(async () =>
            {
                bool success;
                string value;
                try
                {
                    using (var response = await request())
                    {
                        success = response.IsSuccessStatusCode;
                        value = await response.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception exception)
                {
                    success = false;
                    value = exception.Message;
                }
                UniRx.Scheduler.MainThread.Schedule(() => callback(success, value));
            });
        }
    }
}
