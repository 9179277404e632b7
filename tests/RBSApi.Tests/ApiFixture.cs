using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace RBSApi.Tests
{
    // Starts the whole program the way the README does (start.sh) once for all tests, and stops it at the end.
    public class ApiFixture : IDisposable
    {
        public const string User = "admin";
        public string Root { get; }
        public HttpClient Client { get; } = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8090/api/") };
        private readonly Process start;

        public ApiFixture()
        {
            Root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "start.sh")))
            {
                Root = Path.GetDirectoryName(Root);
            }
            start = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "start.sh")) { RedirectStandardOutput = true, RedirectStandardError = true });
            start.ErrorDataReceived += (sender, e) => Console.Error.WriteLine(e.Data);
            start.BeginErrorReadLine();
            string line;
            while ((line = start.StandardOutput.ReadLine()) != null && !line.StartsWith("RBSApi is serving"))
            {
            }
            if (line == null)
            {
                throw new InvalidOperationException("start.sh ended before RBSApi served");
            }
        }

        public void Dispose()
        {
            Process.Start("kill", start.Id.ToString()).WaitForExit();
            start.WaitForExit();
        }

        public async Task<JsonNode> Get(string path, string user = User, Dictionary<string, string> headers = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (user != null)
            {
                request.Headers.Add("user_id", user);
            }
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                request.Headers.Add(header.Key, header.Value);
            }
            return await Read(await Client.SendAsync(request));
        }

        public async Task<JsonNode> Post(string path, object body, string user = User)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = JsonContent.Create(body) };
            request.Headers.Add("user_id", user);
            return await Read(await Client.SendAsync(request));
        }

        private static async Task<JsonNode> Read(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            return JsonNode.Parse(await response.Content.ReadAsStringAsync());
        }

        // Adds one item of the sample menu to a table and answers its transaction number.
        public async Task<int> AddItem(string table, int itemNo, string itemName, int subcategory, int parentCategory, int quantity = 1)
        {
            JsonNode added = await Post("TableOrder/addItemInTable", new
            {
                table_no = table, item_no = itemNo, item_name = itemName, mrp = 100, quantity, item_total = 100 * quantity,
                special_info = "", subcategory_no = subcategory, parentcategory_no = parentCategory
            });
            Assert.Equal(200, (int)added["responseCode"]);
            return (int)added["responseContent"]["transaction_no"];
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
