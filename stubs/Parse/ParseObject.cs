// Stands in for the Parse SDK's ParseObject: saving POSTs the fields to the parse-server REST API
// at PARSE_SERVER_URL (default http://127.0.0.1:1337/parse) with application id PARSE_APP_ID
// (default poker).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        static readonly HttpClient http = new HttpClient();

        string className;
        Dictionary<string, object> fields = new Dictionary<string, object>();

        public string ObjectId { get; private set; }

        public ParseObject(string className)
        {
            this.className = className;
        }

        public object this[string key]
        {
            set { fields[key] = value; }
        }

        /// <summary>
        /// Every call POSTs all fields as a new object, even after ObjectId is set, where the Parse
        /// SDK updates an object that has already been saved.
        /// </summary>
        public async Task SaveAsync()
        {
            string url = Environment.GetEnvironmentVariable("PARSE_SERVER_URL") ?? "http://127.0.0.1:1337/parse";
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url + "/classes/" + className);
            request.Headers.Add("X-Parse-Application-Id", Environment.GetEnvironmentVariable("PARSE_APP_ID") ?? "poker");
            request.Content = JsonContent.Create(fields);
            HttpResponseMessage response = await http.SendAsync(request).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            using (JsonDocument answer = JsonDocument.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)))
                ObjectId = answer.RootElement.GetProperty("objectId").GetString();
        }
    }
}
