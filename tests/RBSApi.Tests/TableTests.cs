using System.Net;
using System.Text.Json.Nodes;
using Xunit;

namespace RBSApi.Tests
{
    [Collection("api")]
    public class TableTests
    {
        private readonly ApiFixture api;

        public TableTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Authenticate_LogsInTheRightPasswordOnly()
        {
            JsonNode ok = await api.Post("Table/Authenticate", new { user_id = "admin", password = "admin123" });
            Assert.Equal("Login Successfull", (string)ok["responseMessage"]);

            // A wrong password and a disabled account give the same message, so the reply does not
            // reveal which check failed.
            JsonNode wrong = await api.Post("Table/Authenticate", new { user_id = "admin", password = "admin" });
            Assert.Equal("Login failed", (string)wrong["responseMessage"]);

            JsonNode disabled = await api.Post("Table/Authenticate", new { user_id = "olduser", password = "old123" });
            Assert.Equal("Login failed", (string)disabled["responseMessage"]);
        }

        [Fact]
        public async Task CallsWithoutAnEnabledUser_AreRefused()
        {
            // A missing user header, a disabled user and an unknown user are all refused alike.
            // The 500 is the responseCode inside the body.
            foreach (string user in new[] { null, "olduser", "nobody" })
            {
                JsonNode tables = await api.Get("Table/Tables", user);
                Assert.Equal(500, (int)tables["responseCode"]);
                Assert.Equal("User is Disabled", (string)tables["responseMessage"]);
            }
            // TableOrder calls apply the same user check as Table calls.
            JsonNode items = await api.Get("TableOrder/usedTableItems/1", "olduser");
            Assert.Equal("User is Disabled", (string)items["responseMessage"]);
        }

        [Fact]
        public async Task Cors_AnswersThePreflightAndMarksResponses()
        {
            var preflight = new HttpRequestMessage(HttpMethod.Options, "Table/addFeedback");
            preflight.Headers.Add("Origin", "http://waiter.app");
            preflight.Headers.Add("Access-Control-Request-Method", "POST");
            // The preflight must allow the custom user_id header, or browsers will not send it
            // with the real request.
            preflight.Headers.Add("Access-Control-Request-Headers", "user_id, content-type");
            HttpResponseMessage answer = await api.Client.SendAsync(preflight);
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal("*", answer.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Contains("POST", answer.Headers.GetValues("Access-Control-Allow-Methods").Single());

            // A plain cross-origin GET gets no preflight, so the allow-origin header must also
            // appear on the response itself.
            var get = new HttpRequestMessage(HttpMethod.Get, "Table/Tables");
            get.Headers.Add("Origin", "http://waiter.app");
            HttpResponseMessage response = await api.Client.SendAsync(get);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }

        [Fact]
        public async Task AddFeedback_SavesItUnderTheNextCustomerNumber()
        {
            var feedback = new { customer_name = "Asha", mobile_no = "9800000000", food_stars = 5, service_stars = 4, recommended = true };
            JsonNode first = await api.Post("Table/addFeedback", feedback);
            JsonNode second = await api.Post("Table/addFeedback", feedback);
            Assert.Equal("Thank you for your valuable feedback.", (string)first["responseMessage"]);
            // Customer numbers are handed out one after another, so the second feedback gets the
            // first one's number plus 1.
            Assert.Equal((int)first["responseContent"]["customer_no"] + 1, (int)second["responseContent"]["customer_no"]);
        }

        [Fact]
        public async Task Tables_ListsEachTableWithItsLocation()
        {
            JsonArray tables = (await api.Get("Table/Tables"))["responseContent"].AsArray();
            // Expects exactly nine tables. Adding or removing a table changes this count.
            Assert.Equal(9, tables.Count);
            Assert.Contains(tables, table => (string)table["Table_No"] == "P1" && (string)table["Location_Name"] == "Parcel");
        }

        [Fact]
        public async Task MenuItems_GivesItemsWithTheirCategoriesAndRates()
        {
            JsonNode menu = (await api.Get("Table/MenuItems"))["responseContent"];
            JsonNode naan = menu["menu_items"].AsArray().Single(item => (int)item["id"] == 4);
            Assert.Equal("Butter Naan", (string)naan["Food_Name"]);
            Assert.Equal(45, (double)naan["AC_Hall_Rate"]);
            Assert.Equal("Breads", (string)naan["Subcategory_Name"]);
            Assert.Equal("Tandoor", (string)naan["Parentcategory_Name"]);
            // Four categories are expected in total.
            Assert.Equal(4, menu["menu_item_categories"].AsArray().Count);
        }

        [Fact]
        public async Task UsedTables_ListsATableOnceItHasAnOrder()
        {
            // Table P2 appears in UsedTables only after an item has been added to it.
            await api.AddItem("P2", 5, "Masala Chaas", 4, 3);
            JsonArray used = (await api.Get("Table/UsedTables"))["responseContent"].AsArray();
            Assert.Contains(used, table => (string)table["Table_No"] == "P2" && (string)table["Location_Name"] == "Parcel");
        }

        private async Task<JsonNode> SpecialInfo(string text)
        {
            // SingleOrDefault throws on duplicate text, which is why each test uses its own
            // instruction text. It returns null when the text is absent.
            return (await api.Get("Table/SpInfoList"))["responseContent"].AsArray().SingleOrDefault(info => (string)info["SpecialInfo"] == text);
        }

        [Fact]
        public async Task SpInfoList_ListsTheSpecialInstructions()
        {
            Assert.NotNull(await SpecialInfo("No onion"));
        }

        [Fact]
        public async Task AddSpecialInfo_NumbersTheNewInstruction()
        {
            JsonNode added = await api.Post("Table/addSpecialInfo", new { SpecialInfo = "No garlic" });
            Assert.Equal("SpecialInfo item added", (string)added["responseMessage"]);
            // The new instruction is expected to be numbered above 3.
            Assert.True((int)(await SpecialInfo("No garlic"))["id"] > 3);
        }

        [Fact]
        public async Task UpdateSpecialInfo_ChangesItsText()
        {
            await api.Post("Table/addSpecialInfo", new { SpecialInfo = "Half portion" });
            int id = (int)(await SpecialInfo("Half portion"))["id"];
            // An update changes the text but keeps the id.
            JsonNode updated = await api.Post("Table/updateSpecialInfo", new { id, SpecialInfo = "Quarter portion" });
            Assert.Equal("SpecialInfo item updated", (string)updated["responseMessage"]);
            Assert.Equal(id, (int)(await SpecialInfo("Quarter portion"))["id"]);
            Assert.Null(await SpecialInfo("Half portion"));
        }

        [Fact]
        public async Task RemoveSpecialInfo_DeletesIt()
        {
            await api.Post("Table/addSpecialInfo", new { SpecialInfo = "Serve later" });
            int id = (int)(await SpecialInfo("Serve later"))["id"];
            JsonNode removed = await api.Get("Table/removeSpecialInfo/" + id);
            Assert.Equal("SpecialInfo item deleted", (string)removed["responseMessage"]);
            Assert.Null(await SpecialInfo("Serve later"));
        }

        [Fact]
        public async Task NextKOTNo_KeepsARunningTablesNumber_AndGivesAFreeTableTheHighestPlusOne()
        {
            // Table 4 receives this number with its first item and then keeps it. A free table
            // gets the highest number in use plus one: if table 4 gets 8, table 13 is offered 9.
            int next = (int)(await api.Get("Table/nextKOTNoForTable/4"))["responseContent"]["next_kot_no"];
            await api.AddItem("4", 3, "Dal Makhani", 2, 1);
            Assert.Equal(next, (int)(await api.Get("Table/nextKOTNoForTable/4"))["responseContent"]["next_kot_no"]);
            Assert.Equal(next + 1, (int)(await api.Get("Table/nextKOTNoForTable/13"))["responseContent"]["next_kot_no"]);
        }
    }
}
