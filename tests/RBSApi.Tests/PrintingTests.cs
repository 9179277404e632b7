using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace RBSApi.Tests
{
    [Collection("api")]
    public class PrintingTests
    {
        private readonly ApiFixture api;

        public PrintingTests(ApiFixture api)
        {
            this.api = api;
        }

        // All that a printer stand-in has received so far.
        private byte[] Printed(string printer)
        {
            string file = Path.Combine(api.Root, "run", "prints", printer + ".bin");
            return File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
        }

        // What a printer stand-in received since it had printed `from` bytes, once `expected` stands in it `times` times.
        private async Task<string> PrintedSince(string printer, long from, string expected, int times = 1)
        {
            string text = "";
            for (int i = 0; i < 50 && Regex.Matches(text, expected).Count < times; i++)
            {
                await Task.Delay(100);
                byte[] bytes = Printed(printer);
                text = Encoding.Latin1.GetString(bytes, (int)from, bytes.Length - (int)from);
            }
            return text;
        }

        [Fact]
        public async Task GetKotItemsForTable_PrintsOnTheLocationAndCategoryPrinters_Once()
        {
            await api.AddItem("12", 1, "Veg Manchurian", 1, 1);
            await api.AddItem("12", 4, "Butter Naan", 3, 2);
            int kotNo = (int)(await api.Get("Table/nextKOTNoForTable/12"))["responseContent"]["next_kot_no"];
            long hall = Printed("127.0.0.12").Length, one = Printed("127.0.0.21").Length, two = Printed("127.0.0.22").Length;
            string query = "TableOrder/getKotItemsForTable/12?kotNo=" + kotNo + "&location_name=AC%20Hall&is_table_used=false&parcel_customer_name=&waiter_name=Anita";

            JsonNode printed = await api.Get(query);
            Assert.Equal("Kot printed successfully", (string)printed["responseMessage"]);
            string hallText = await PrintedSince("127.0.0.12", hall, "Butter Naan");
            Assert.Contains("TABLE:12", hallText);
            Assert.Contains("Waiter Name : Anita", hallText);
            Assert.Contains("Veg Manchurian", hallText);
            string oneText = await PrintedSince("127.0.0.21", one, "Veg Manchurian", 2);
            string twoText = await PrintedSince("127.0.0.22", two, "Butter Naan", 2);
            Assert.Equal(2, Regex.Matches(oneText, "Veg Manchurian").Count);
            Assert.DoesNotContain("Butter Naan", oneText);
            Assert.Equal(2, Regex.Matches(twoText, "Butter Naan").Count);

            JsonNode again = await api.Get(query);
            Assert.Equal("There are no data to print for this kot request", (string)again["responseMessage"]);

            await api.AddItem("12", 2, "Paneer Tikka", 1, 2);
            hall = Printed("127.0.0.12").Length;
            JsonNode noWaiter = await api.Get(query.Replace("waiter_name=Anita", "waiter_name="));
            Assert.Equal("Kot printed successfully", (string)noWaiter["responseMessage"]);
            Assert.DoesNotContain("Waiter Name", await PrintedSince("127.0.0.12", hall, "Paneer Tikka"));
        }

        [Fact]
        public async Task RemoveItemFromTable_PrintsACancelKOTWhenItsKOTWasPrinted()
        {
            int transactionNo = await api.AddItem("1", 4, "Butter Naan", 3, 2);
            long three = Printed("127.0.0.23").Length;
            JsonNode removed = await api.Get("TableOrder/removeItemFromTable/" + transactionNo + "?table_no=1&location_name=Common%20Hall&is_kot_printed=true");
            Assert.Equal("Item remove from table", (string)removed["responseMessage"]);
            string cancel = await PrintedSince("127.0.0.23", three, "Butter Naan");
            Assert.Contains("TABLE:1 ", cancel);
            Assert.Contains("\x1B*", cancel);
            JsonArray items = (await api.Get("TableOrder/usedTableItems/1"))["responseContent"].AsArray();
            Assert.DoesNotContain(items, item => (int)item["transaction_no"] == transactionNo);
        }

        [Fact]
        public async Task GenerateBill_AsksTheBillPrintingProgram_AndNeedsItsHeaders()
        {
            var headers = new Dictionary<string, string>
            {
                ["CustomerName"] = "Asha", ["DiscountPercentage"] = "10", ["DiscountPrice"] = "20", ["discountReason"] = "Regular", ["WaiterName"] = "Suresh"
            };
            JsonNode bill = await api.Get("TableOrder/generateBill/P1", null, headers);
            Assert.Equal("Bill Printed Successfully.", (string)bill["responseMessage"]);
            Assert.Contains("[bill] table P1: CustomerName=Asha, DiscountPercentage=10, DiscountPrice=20, discountReason=Regular, WaiterName=Suresh",
                File.ReadAllText(Path.Combine(api.Root, "run", "hosts.log")));

            JsonNode refused = await api.Get("TableOrder/generateBill/P1", null);
            Assert.StartsWith("Error while printing bill", (string)refused["responseMessage"]);
        }
    }
}
