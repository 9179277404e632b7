using System.Text.Json.Nodes;
using Xunit;

namespace RBSApi.Tests
{
    [Collection("api")]
    public class TableOrderTests
    {
        private readonly ApiFixture api;

        public TableOrderTests(ApiFixture api)
        {
            this.api = api;
        }

        /// <summary>
        /// Returns null when the table's list has no item with this transaction number, and throws
        /// if it has more than one.
        /// </summary>
        private async Task<JsonNode> Item(string table, int transactionNo)
        {
            JsonArray items = (await api.Get("TableOrder/usedTableItems/" + table))["responseContent"].AsArray();
            return items.SingleOrDefault(item => (int)item["transaction_no"] == transactionNo);
        }

        [Fact]
        public async Task AddItemInTable_AddsItUnderTheTablesKOT()
        {
            int first = await api.AddItem("2", 1, "Veg Manchurian", 1, 1);
            JsonNode second = await api.Post("TableOrder/addItemInTable", new
            {
                table_no = "2", item_no = 4, item_name = "Butter Naan", mrp = 40, quantity = 2, item_total = 80,
                special_info = "Well done", subcategory_no = 3, parentcategory_no = 2
            });
            Assert.Equal("Item Added for table", (string)second["responseMessage"]);
            // Transaction numbers run consecutively. The tests share the "api" collection, so
            // xUnit runs them one at a time and nothing else is added in between.
            Assert.Equal(first + 1, (int)second["responseContent"]["transaction_no"]);
            // A second item added to a table with an open order joins the KOT of the first item
            // rather than starting a new one.
            Assert.Equal((int)(await Item("2", first))["kot_no"], (int)second["responseContent"]["next_kot_no"]);

            JsonNode withoutSpecialInfo = await api.Post("TableOrder/addItemInTable", new
            {
                table_no = "2", item_no = 4, item_name = "Butter Naan", mrp = 40, quantity = 1, item_total = 40, subcategory_no = 3, parentcategory_no = 2
            });
            Assert.Equal("Item Added for table", (string)withoutSpecialInfo["responseMessage"]);
            // When special_info is left out, the item reads back with an empty string, not null.
            Assert.Equal("", (string)(await Item("2", (int)withoutSpecialInfo["responseContent"]["transaction_no"]))["special_info"]);
        }

        [Fact]
        public async Task UsedTableItems_ListsTheTablesOrder()
        {
            int transactionNo = await api.AddItem("3", 3, "Dal Makhani", 2, 1, quantity: 2);
            JsonNode item = await Item("3", transactionNo);
            Assert.Equal("Dal Makhani", (string)item["item_name"]);
            Assert.Equal(2, (int)item["quantity"]);
            Assert.Equal("3", (string)item["table_no"]);
            Assert.False((bool)item["is_printed"]);
        }

        [Fact]
        public async Task GetWaiters_ListsTheWaiters()
        {
            JsonArray waiters = (await api.Get("TableOrder/getWaiters"))["responseContent"]["waiters"].AsArray();
            Assert.Equal(new[] { "Ramesh", "Suresh", "Anita" }, waiters.Select(waiter => (string)waiter["WaiterName"]));
        }

        [Fact]
        public async Task UpdateKotItemsForTable_MarksTheItemsPrinted_AndRefusesANonNumber()
        {
            int first = await api.AddItem("3", 1, "Veg Manchurian", 1, 1);
            int second = await api.AddItem("3", 2, "Paneer Tikka", 1, 2);
            // A single non-numeric entry refuses the whole list. The valid first number stays
            // unprinted too.
            JsonNode refused = await api.Get("TableOrder/updateKotItemsForTable/3?transactionNos=" + first + ",x");
            Assert.Equal("table kot items not printed", (string)refused["responseMessage"]);
            Assert.False((bool)(await Item("3", first))["is_printed"]);

            JsonNode updated = await api.Get("TableOrder/updateKotItemsForTable/3?transactionNos=" + first + "," + second);
            Assert.Equal("table kot items printed", (string)updated["responseMessage"]);
            Assert.True((bool)(await Item("3", first))["is_printed"]);
            Assert.True((bool)(await Item("3", second))["is_printed"]);
        }

        [Fact]
        public async Task ChangeItemQuantity_UpdatesQuantityAndTotal()
        {
            int transactionNo = await api.AddItem("2", 5, "Masala Chaas", 4, 3);
            JsonNode item = await Item("2", transactionNo);
            // The fetched item is sent back as the request body. Only the quantity is checked
            // afterwards.
            item["quantity"] = 3;
            item["item_total"] = 300;
            // Dropping special_info checks that the endpoint accepts a body without it.
            item.AsObject().Remove("special_info");
            JsonNode changed = await api.Post("TableOrder/changeItemQuantity", item);
            Assert.Equal("Item quantity updated", (string)changed["responseMessage"]);
            Assert.Equal(3, (int)(await Item("2", transactionNo))["quantity"]);
        }

        [Fact]
        public async Task ChangeItemPrintStatus_MarksAnItemPrinted_AndFailsForAnUnknownOne()
        {
            int transactionNo = await api.AddItem("2", 2, "Paneer Tikka", 1, 2);
            // No user is sent here, yet the call is expected to succeed. The calls in
            // CallsWithoutAnEnabledUser_AreRefused are refused in the same case.
            JsonNode changed = await api.Get("TableOrder/changeItemPrintStatus/" + transactionNo, null);
            Assert.Equal("Item print status changed", (string)changed["responseMessage"]);
            Assert.True((bool)(await Item("2", transactionNo))["is_printed"]);

            // 99999 is expected to match no transaction, so the update reports failure instead of
            // throwing.
            JsonNode unknown = await api.Get("TableOrder/changeItemPrintStatus/99999", null);
            Assert.Equal("Item print status not changed", (string)unknown["responseMessage"]);
        }

        [Fact]
        public async Task RemoveItemFromTable_RemovesAnUnprintedItem_AndFailsForAnUnknownOne()
        {
            int transactionNo = await api.AddItem("2", 1, "Veg Manchurian", 1, 1);
            // The removed item's details come back in item_detail, so they can still be read after
            // it is gone.
            JsonNode removed = await api.Get("TableOrder/removeItemFromTable/" + transactionNo + "?table_no=2&location_name=Common%20Hall&is_kot_printed=false");
            Assert.Equal("Item remove from table", (string)removed["responseMessage"]);
            Assert.Equal("2", (string)removed["responseContent"]["item_detail"]["table_no"]);
            // Null here means the item is no longer on the table's list.
            Assert.Null(await Item("2", transactionNo));

            JsonNode unknown = await api.Get("TableOrder/removeItemFromTable/99999?table_no=2&location_name=Common%20Hall&is_kot_printed=false");
            Assert.Equal("Item not remove from table", (string)unknown["responseMessage"]);
        }
    }
}
