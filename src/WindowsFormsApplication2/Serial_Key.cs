/*
 * Validates a key and looks up its template name by downloading a small JSON document from a web
 * API, with the key placed in the request path. Both methods deserialize the reply into Status_Key
 * and share the json field, so each call overwrites the previous reply. A failed download gives
 * false for validity and "default" for the template.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace WindowsFormsApplication2
{
    class Serial_Key
    {

        private bool validity;
        private string template_name;
        private string json;
        public bool Check(string clave)
        {
            using (WebClient wc = new WebClient())
            {
                try
                {
                    json = wc.DownloadString("https://license-keys.example/api/valid/"+ clave + ".json");
                }
                catch
                {
                    // Any download failure, such as a network error or an HTTP error status,
                    // counts as an invalid key.
                    validity = false;
                    return validity;
                }
            }

            Status_Key _Status_Key = JsonConvert.DeserializeObject<Status_Key>(json);
            // Convert.ToBoolean accepts "true" or "false" in any letter case and turns null into
            // false. Any other text throws a FormatException.
            validity = Convert.ToBoolean(_Status_Key.validity);
            return validity;
        }
        public string checkTemplate(string clave)
        {
            using (WebClient wc = new WebClient())
            {
                try
                {
                    json = wc.DownloadString("https://license-keys.example/api/template/" + clave + ".json");
                }
                catch
                {
                    // When the template request fails, the caller still gets a usable name instead
                    // of an exception.
                    template_name = "default";
                    return template_name;
                }
            }
            Status_Key _Status_Key = JsonConvert.DeserializeObject<Status_Key>(json);
            // If the reply has no template_name property, this returns null rather than the
            // "default" fallback.
            template_name = _Status_Key.template_name;
            return template_name;
        }
    }

    /// <summary>
    /// Both properties are strings matched by name to the JSON reply. validity is later parsed as a
    /// boolean by Check.
    /// </summary>
    public class Status_Key
    {
        public string validity { get; set; }
        public string template_name { get; set; }
    }
}
