using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using LitJson;

namespace PririRen
{
    /// <summary>
    /// Client of the PririRen web service. Each call posts form fields (api_key, method and the
    /// method's values) and maps the JSON reply; a network failure throws.
    /// </summary>
    class WebsiteApi
    {
        private const String API_KEY = "pririren-user-utility";

        /// <summary>
        /// The name of the account that a child device ID belongs to.
        /// </summary>
        public static WebApiResponseString GetUserForChildDeviceId(String childDeviceId)
        {
            return Call<WebApiResponseString>("device_child_user_get", "child_device_id", childDeviceId);
        }

        /// <summary>
        /// The names of the accounts of a parent device ID; error 4012 means there are none.
        /// </summary>
        public static WebApiResponseStringArray GetUsersForDeviceId(String deviceId)
        {
            return Call<WebApiResponseStringArray>("device_children_get", "device_id", deviceId);
        }

        /// <summary>
        /// The child device ID of an account, given its password; a wrong password is a failure.
        /// </summary>
        public static WebApiResponseString GetChildDeviceIdForUser(String deviceId, String userName, String password)
        {
            return Call<WebApiResponseString>("device_child_login", "device_id", deviceId, "username", userName, "password", password);
        }

        private static TResponse Call<TResponse>(String method, params String[] values)
        {
            NameValueCollection fields = new NameValueCollection();
            fields["api_key"] = API_KEY;
            fields["method"] = method;
            for (int i = 0; i < values.Length; i += 2)
            {
                fields[values[i]] = values[i + 1];
            }
            GlobalLogger.Log(fields);

            String url = AppData.Instance.UseDev ? AppData.WEBSITE_API_URL_DEV : AppData.WEBSITE_API_URL_PRODUCTION;
            using (WebClient client = new WebClient())
            {
                byte[] reply = client.UploadValues(url, fields);
                return JsonMapper.ToObject<TResponse>(Encoding.UTF8.GetString(reply));
            }
        }
    }
}
