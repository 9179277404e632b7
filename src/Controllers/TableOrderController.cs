/*
 * Exposes Web API endpoints for a restaurant table order: adding, changing and removing line
 * items, listing used-table items and waiters, relaying bill printing to a local HTTP service, and
 * printing kitchen order tickets (KOTs) to network printers. Most endpoints first require an
 * enabled user in the user_id header and answer with a JSON envelope built by APIReponse, whose
 * code and message describe the outcome. Reads go through a new RestaurantService and writes
 * through a new RestaurantCommand on each call. Printing builds ESC/POS byte streams with
 * GetPrintData or GetCancelKOTPrintData, where the cancel slip embeds a bitmap made by GetLogo
 * from GetBitmapData, and pushes them over raw TCP with TcpPrint to addresses read from the
 * connection strings section of configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Text;
using System.Web.Http;
using RBSApi.Models;
using Newtonsoft.Json.Linq;
using System.Configuration;

namespace RBSApi.Controllers
{
    /// <summary>
    /// Holds no instance state: static helpers build and send printer output, and each action
    /// creates its own service objects through the factory methods below.
    /// </summary>
    public class TableOrderController : ApiController
    {
        /// <summary>
        /// Control characters that open ESC/POS commands; the print builders join them with a
        /// letter and an argument character, e.g. ESC + "a" + '\x01' selects centered text.
        /// </summary>
        private const char ESC = '\x1B';
        private const char FS = '\x1C';
        private const char GS = '\x1D';

        /// <summary>
        /// Opens a TCP connection to port 9100, the usual raw printing port, sends a fixed
        /// four-byte command followed by the ticket bytes, then disconnects. The call is
        /// synchronous and blocks the request until the bytes are handed to the socket. A
        /// connection or send failure reaches the caller as a SocketException, which the actions
        /// handle in their catch blocks.
        /// </summary>
        private static void TcpPrint(string host, byte[] data)
        {
            try
            {
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                s.Connect(host, 9100);

                byte[] checkPrinterBytes = new byte[4];
                checkPrinterBytes[0] = 0x1b; // cmd header
                checkPrinterBytes[1] = 0x42;
                checkPrinterBytes[2] = 0x03; // Number 3
                checkPrinterBytes[3] = 0x05; // Number 5
                // The prefix command always goes out before the payload, on the same connection.
                s.Send(checkPrinterBytes);
                s.Send(data);
                s.Disconnect(false);
            }
            catch (SocketException e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Builds a full KOT: a centered bold location header, an optional RUNNING marker, a table
        /// and user line, a token line for parcels, an optional waiter line, a column header with
        /// the current time, then one block per item, ending with a cut command. Size changes use
        /// GS ! with 0x11 for double width and height and 0x10 for double height only. The whole
        /// string is encoded with Encoding.Default, so characters outside the system code page do
        /// not print as written. Every item's special_info must be non-null, because it is compared
        /// with Equals.
        /// </summary>
        private static byte[] GetPrintData(string tableNo, string locationName, string userId, bool is_table_used, string parcel_customer_name, string waiter_name, List<OrderLineItem> orderLineItems)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(@"");
            // Short clock time such as 9:05 PM, printed at the right of the column header.
            string time = DateTime.Now.ToString("h:mm tt");

            //RESET PRINTER: ESC @
            sb.Append(ESC + "@");
            //ESC M n  Function:  Select character font	ASCII Font A=0,B=1
            sb.Append(ESC + "M" + "" + '\x01');
                                            sb.Append(ESC + "M" + "" + '\x02');
            //ESC a n  Function:  Justification	n=0 left; 1=center; 2=right
            sb.Append(ESC + "a" + "" + '\x01');
                                            //Enable Bold
                                            sb.Append(ESC + "E" + "" + '\x01');
            
            //Double Heigth and width
            sb.Append(GS + "!" + '\x11');
            // Printed at double width and height; the two newlines leave a gap before the details.
            sb.Append(locationName).Append("\n\n");
            //Double Height
            sb.Append(GS + "!" + '\x10');

            // When is_table_used is true, the ticket carries RUNNING under the header.
            if (is_table_used)
            {
                sb.Append("RUNNING").Append("\n");
            }

            
            // LEFT Text
            sb.Append(ESC + "a" + "" + '\x00');
            sb.Append(" TABLE:" + tableNo + "   USER:" + userId).Append("\n");
            // Exact, case-sensitive match: only the Parcel location prints the TOKEN line with
            // parcel_customer_name, framed by separator rules.
            if (locationName.Equals("Parcel"))
            {
                sb.Append("------------------------\n");
                sb.Append(" TOKEN: ").Append(parcel_customer_name).Append("\n");
            }
            sb.Append("------------------------\n");
            //Append Waiter Name
            if (!String.IsNullOrEmpty(waiter_name))
            {
                sb.Append(" Waiter Name : ").Append(waiter_name).Append("\n");
                sb.Append("------------------------\n");
            }
            // LEFT Text
            sb.Append(ESC + "a" + "" + '\x00');
            // Disable Bold
            sb.Append(ESC + "E" + "" + '\x00');
            // Normal Text
            sb.Append(GS + "!" + '\x00');
            // Column header in normal size; the run of spaces pushes the time toward the right
            // edge.
            sb.Append(" QTY   ITEM").Append("                     ").Append(time).Append("\n");
            // Enable Bold
            sb.Append(ESC + "E" + "" + '\x01');
            sb.Append(GS + "!" + '\x10');
            sb.Append("------------------------\n");
            // Items print at double width and height with bold still on.
            sb.Append(GS + "!" + '\x11');
            foreach (var orderLineItem in orderLineItems)
            {
                // An item with notes prints them on an indented second line in parentheses; e.g.
                // quantity 2, item Tea and note Less sugar give " 2  Tea" then "    (Less sugar)".
                // Items without notes print with no leading space.
                if (!orderLineItem.special_info.Equals(""))
                {
                    sb.Append(" ").Append(orderLineItem.quantity).Append("  ").Append(orderLineItem.item_name).Append("\n");
                    sb.Append("    (").Append(orderLineItem.special_info).Append(")\n\n");
                }
                else
                {
                    sb.Append("").Append(orderLineItem.quantity).Append("  ").Append(orderLineItem.item_name).Append("\n\n");
                }


            }
            // GS V with m=65 and n=0 is the ESC/POS feed-and-cut command, which ends the ticket.
            sb.Append(GS).Append("V").Append((char)65).Append((char)0);

            return Encoding.Default.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Builds the cancellation slip for one removed item; it is used only when that item's KOT
        /// was already printed. It follows the GetPrintData layout but puts the bitmap from GetLogo
        /// above the location name, leaves out the RUNNING, token and waiter lines, and keeps the
        /// note on the same line as the item. A missing logo file makes GetLogo return null, which
        /// StringBuilder.Append ignores, so the slip still prints without the image.
        /// </summary>
        private static byte[] GetCancelKOTPrintData(string tableNo, string locationName, string userId, OrderLineItem orderLineItem)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(@"");
            string time = DateTime.Now.ToString("h:mm tt");

            //RESET PRINTER: ESC @
            sb.Append(ESC + "@");
            //ESC M n  Function:  Select character font	ASCII Font A=0,B=1
            sb.Append(ESC + "M" + "" + '\x01');
                                            sb.Append(ESC + "M" + "" + '\x02');
            //ESC a n  Function:  Justification	n=0 left; 1=center; 2=right
            sb.Append(ESC + "a" + "" + '\x01');
                                            //Enable Bold
                                            sb.Append(ESC + "E" + "" + '\x01');
            
            //Double Heigth and width
            sb.Append(GS + "!" + '\x11');
            sb.Append(GetLogo());
            sb.Append("\n");
            sb.Append(locationName).Append("\n\n\n");

            //Double Height
            sb.Append(GS + "!" + '\x10');
            // LEFT Text
            sb.Append(ESC + "a" + "" + '\x00');
            sb.Append(" TABLE:" + tableNo + "   USER:" + userId).Append("\n");
            sb.Append("------------------------\n");
            // LEFT Text
            sb.Append(ESC + "a" + "" + '\x00');
            // Disable Bold
            sb.Append(ESC + "E" + "" + '\x00');
            // Normal Text
            sb.Append(GS + "!" + '\x00');
            sb.Append(" QTY   ITEM").Append("                     ").Append(time).Append("\n");
            // Enable Bold
            sb.Append(ESC + "E" + "" + '\x01');
            sb.Append(GS + "!" + '\x10');
            sb.Append("------------------------\n");
            sb.Append("\n");
            sb.Append(GS + "!" + '\x11');
            if (!orderLineItem.special_info.Equals(""))
            {
                // e.g. quantity 1, item Soup and note No salt print " 1  Soup (No salt)".
                sb.Append(" ").Append(orderLineItem.quantity).Append("  ").Append(orderLineItem.item_name).Append(" (").Append(orderLineItem.special_info).Append(")\n\n");
            }
            else
            {
                sb.Append(" ").Append(orderLineItem.quantity).Append("  ").Append(orderLineItem.item_name).Append("\n\n");
            }
            sb.Append(GS).Append("V").Append((char)65).Append((char)0);


            return Encoding.Default.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Turns the cancel icon bitmap in the Assets folder into ESC/POS bit-image commands and
        /// returns them as a string, so that they can be appended into the ticket text. It first
        /// sets line spacing to 24 dots with ESC 3, so that consecutive 24-dot bands touch. It then
        /// emits one ESC * band per 24 pixel rows and finally sets line spacing to 30 dots for the
        /// text that follows. Returns null when the file is absent.
        /// </summary>
        public static string GetLogo()
        {
            string path = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "Assets", "cancel_kot_icon.bmp");
            if (!File.Exists(path))
            {
                return null;
            }

            BitmapData data = GetBitmapData(path);
            BitArray dots = data.Dots;
            // BitConverter gives the bytes in host order; on little-endian hosts index 0 is the
            // low byte, e.g. width 100 gives 100 then 0, matching the low-then-high order the
            // command takes.
            byte[] width = BitConverter.GetBytes(data.Width);

            int offset = 0;
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(ESC);
            bw.Write('3');
            bw.Write((byte)24);
            // offset is the first pixel row of the current band; a height of 50 gives bands
            // starting at 0, 24 and 48, so three bands.
            while (offset < data.Height)
            {
                bw.Write(ESC);
                bw.Write('*');         // bit-image mode
                bw.Write((byte)33);    // 24-dot double-density
                bw.Write(width[0]);  // width low byte
                bw.Write(width[1]);  // width high byte

                // For each column, three bytes stack 24 vertical dots, with the top dot in the
                // most significant bit.
                for (int x = 0; x < data.Width; ++x)
                {
                    for (int k = 0; k < 3; ++k)
                    {
                        byte slice = 0;
                        for (int b = 0; b < 8; ++b)
                        {
                            // Row for bit b of byte k in this band: for offset 24, k 1 and b 2 it
                            // is (3 + 1) * 8 + 2 = 34. Dots are stored row by row, so the index is
                            // the row times Width plus the column.
                            int y = (((offset / 8) + k) * 8) + b;
                            int i = (y * data.Width) + x;
                            bool v = false;
                            // Rows past the image bottom fall outside the array and print as
                            // white, which pads the last band to 24 rows; with width 100 and
                            // height 50, row 50 gives index 5000, equal to Length.
                            if (i < dots.Length)
                            {
                                v = dots[i];
                            }
                            slice |= (byte)((v ? 1 : 0) << (7 - b));
                        }
                        bw.Write(slice);
                    }
                }
                offset += 24;
                // The line feed advances the paper by the 24-dot spacing set above, placing the
                // next band directly under this one.
                bw.Write('\n');
            }

            bw.Write(ESC);
            bw.Write('3');
            bw.Write((byte)30);
            bw.Flush();
            byte[] bytes = stream.ToArray();
            // The bytes become a string through Encoding.Default, the same encoding
            // GetCancelKOTPrintData uses to turn the ticket back into bytes.
            return System.Text.Encoding.Default.GetString(bytes);
        }

        /// <summary>
        /// Monochrome raster: Dots holds Width times Height flags row by row, and true means a dark
        /// dot to print.
        /// </summary>
        public class BitmapData
        {

            public BitArray Dots
            {
                get;
                set;
            }

            public int Height
            {
                get;
                set;
            }

            public int Width
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Loads an image, scales it to 100 dots wide by nearest-pixel sampling, and thresholds it
        /// into dark and light dots. scale is 100 divided by the source width, so a 400 by 200
        /// image gives scale 0.25 and a 100 by 50 result with 5000 dots, and output pixel (10, 4)
        /// samples source pixel (40, 16). Height and Width in the result repeat the computation of
        /// xheight and xwidth, keeping them in step with the Dots length. The using block disposes
        /// of the bitmap once sampling ends.
        /// </summary>
        public static BitmapData GetBitmapData(string bmpFileName)
        {
            using (var bitmap = (Bitmap)Image.FromFile(bmpFileName))
            {
                var threshold = 127;
                var index = 0;
                double multiplier = 100;
                double scale = multiplier / bitmap.Width;
                int xheight = (int)(bitmap.Height * scale);
                int xwidth = (int)(bitmap.Width * scale);
                var dimensions = xwidth * xheight;
                var dots = new BitArray(dimensions);

                for (var y = 0; y < xheight; y++)
                {
                    for (var x = 0; x < xwidth; x++)
                    {
                        var _x = (int)(x / scale);
                        var _y = (int)(y / scale);
                        var color = bitmap.GetPixel(_x, _y);
                        // Weighted brightness 0.3 R + 0.59 G + 0.11 B, and a value below 127
                        // becomes a dot: mid gray 100,100,100 gives 100, a dot, while white gives
                        // 255, no dot.
                        var luminance = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
                        dots[index] = (luminance < threshold);
                        index++;
                    }
                }

                return new BitmapData()
                {
                    Dots = dots,
                    Height = (int)(bitmap.Height * scale),
                    Width = (int)(bitmap.Width * scale)
                };
            }
        }


        /// <summary>
        /// Returns a new service on each call, so each lookup in an action uses its own instance.
        /// </summary>
        RestaurantService getRetaurantService()
        {
            return new RestaurantService();
        }

        /// <summary>
        /// Returns a new command object on each call, in the same way as the service factory above.
        /// </summary>
        RestaurantCommand getRestaurantCommand()
        {
            return new RestaurantCommand();
        }

        /// <summary>
        /// Reads the first user_id value. GetValues throws when the header is absent, so the
        /// actions call this only after checkUserIdInHeader has returned true.
        /// </summary>
        string getUserIdFromHeader()
        {
            return Request.Headers.GetValues("user_id").First();
        }

        /// <summary>
        /// True only when a user_id header exists and its first value names a user that
        /// RestaurantService reports as enabled. A missing header and a disabled user both give
        /// false, and the callers report both as User is Disabled.
        /// </summary>
        bool checkUserIdInHeader()
        {
            HttpRequestHeaders headers = Request.Headers;
            string user_id = "";
            if (headers.Contains("user_id"))
            {
                user_id = headers.GetValues("user_id").First();
                if (getRetaurantService().isUserEnabled(user_id))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns the items on table id from RestaurantService, for an enabled user.
        /// </summary>
        [HttpGet]
        public JObject usedTableItems(string id)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }
            return APIReponse.buildJSONReponse(200, "used table item list", getRetaurantService().getUsedTableItemList(id));
        }

        /// <summary>
        /// Relays a bill request for table id to a local HTTP service under its table path, copying
        /// the CustomerName, DiscountPercentage, DiscountPrice, discountReason and WaiterName
        /// headers from the incoming request. All five must be present: GetValues throws for a
        /// missing one, and the catch turns that, like a connection failure, into a 500 reply with
        /// the exception message. A non-success reply passes its status code and reason phrase
        /// through, and success echoes id. No user check is made here.
        /// </summary>
        [HttpGet]
        public async Task<object> generateBill(string id)
        {
            try
            {
                HttpRequestHeaders headers = Request.Headers;
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri("http://localhost:8080/table/");
                client.DefaultRequestHeaders.Add("CustomerName", headers.GetValues("CustomerName").First());
                client.DefaultRequestHeaders.Add("DiscountPercentage", headers.GetValues("DiscountPercentage").First());
                client.DefaultRequestHeaders.Add("DiscountPrice", headers.GetValues("DiscountPrice").First());
                client.DefaultRequestHeaders.Add("discountReason", headers.GetValues("discountReason").First());
                client.DefaultRequestHeaders.Add("WaiterName", headers.GetValues("WaiterName").First());
                // id is resolved against the base path, so id 12 requests table/12.
                System.Net.Http.HttpResponseMessage result = await client.GetAsync(id);
                if (result.IsSuccessStatusCode)
                {
                    return APIReponse.buildJSONReponse(200, "Bill Printed Successfully.",id);
                }
                else
                {
                    return APIReponse.buildJSONReponse((int)result.StatusCode, "Error while printing bill. Reason:" + result.ReasonPhrase,null);
                }
            }
            catch (Exception e)
            {
                return APIReponse.buildJSONReponse(500, "Error while printing bill. Reason:" + e.Message, null);
            }
        }

        /// <summary>
        /// Adds one item to a table order under the table's current KOT number, or opens a new
        /// number. getKotNoByTableNo returns 0 when the table has none, and the number then becomes
        /// the highest existing one plus 1, e.g. 41 gives 42. The item is saved with the caller's
        /// user id, and a transaction number of 0 from RestaurantCommand counts as failure. On
        /// success the reply carries next_kot_no and transaction_no.
        /// </summary>
        [HttpPost]
        public JObject addItemInTable(OrderLineItem orderLineItem)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }
            int table_kot_no = 0;
            int transaction_no = 0;
            table_kot_no = getRetaurantService().getKotNoByTableNo(orderLineItem.table_no);
            if (table_kot_no == 0)
            {
                table_kot_no = getRetaurantService().getMaxKotNo();
                table_kot_no++;
            }
            orderLineItem.kot_no = table_kot_no;
            transaction_no = getRestaurantCommand().addItemInTableOrder(orderLineItem, getUserIdFromHeader());

            Dictionary<string, object> response = new Dictionary<string, object>();
            response.Add("next_kot_no", table_kot_no);
            response.Add("transaction_no", transaction_no);
            if (transaction_no != 0)
            {
                return APIReponse.buildJSONReponse(200, "Item Added for table", response);
            }
            else
            {
                return APIReponse.buildJSONReponse(500, "Unable to add table items", null);
            }
        }

        /// <summary>
        /// Prints the KOT for table id and kotNo and returns its items. RestaurantService supplies
        /// the whole order and three category lists under fixed dictionary keys. Three
        /// configuration flags steer routing: waiteKOT sends the whole order to the printer for the
        /// location, categoryWisePrint sends each non-empty category list to its own printer, and
        /// otherwise the whole order goes to the category one printer; doubleKOT prints the
        /// category tickets twice. Printers are called in order, so a failure stops the remaining
        /// ones.
        /// </summary>
        [HttpGet]
        public JObject getKotItemsForTable(string id, int kotNo, string location_name, bool is_table_used, string parcel_customer_name, string waiter_name)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }
            string tableNo = id;
            string userId = getUserIdFromHeader();
            // Every key must exist and the three flags must parse as true or false. These reads
            // run before the try block, so a missing or malformed entry ends the request with an
            // exception instead of a JSON reply.
            string CommonHallPrinterIP = ConfigurationManager.ConnectionStrings["COMMAN_HALL_PRINTER_IP_ADDRESS"].ConnectionString;
            string ACHallPrinterIP = ConfigurationManager.ConnectionStrings["AC_HALL_PRINTER_IP_ADDRESS"].ConnectionString;
            string ParcelPrinterIP = ConfigurationManager.ConnectionStrings["PARCEL_PRINTER_IP_ADDRESS"].ConnectionString;
            string CategoryOnePrinterIP = ConfigurationManager.ConnectionStrings["CATEGORY_ONE_PRINTER_IP_ADDRESS"].ConnectionString;
            string CategoryTwoPrinterIP = ConfigurationManager.ConnectionStrings["CATEGORY_TWO_PRINTER_IP_ADDRESS"].ConnectionString;
            string CategoryThreePrinterIP = ConfigurationManager.ConnectionStrings["CATEGORY_THREE_PRINTER_IP_ADDRESS"].ConnectionString;
            string waiteKOT_string = ConfigurationManager.ConnectionStrings["waiteKOT"].ConnectionString;
            string doubleKOT_string = ConfigurationManager.ConnectionStrings["doubleKOT"].ConnectionString;
            string categoryWisePrint_string = ConfigurationManager.ConnectionStrings["categoryWisePrint"].ConnectionString;
            bool waiteKOT = Boolean.Parse(waiteKOT_string);
            bool doubleKOT = Boolean.Parse(doubleKOT_string);
            bool categoryWisePrint = Boolean.Parse(categoryWisePrint_string);
            Dictionary<string, List<OrderLineItem>> itemsListAll = getRetaurantService().getKotItemsByTableNo(tableNo, kotNo);
            // Indexing throws KeyNotFoundException if the service result lacks any of the four
            // keys.
            List<OrderLineItem> orderLineItems = itemsListAll["order_line_items"];
            List<OrderLineItem> orderLineItems_catone = itemsListAll["catone_items"];
            List<OrderLineItem> orderLineItems_cattwo = itemsListAll["cattwo_items"];
            List<OrderLineItem> orderLineItems_catthree = itemsListAll["catthree_items"];
            try
            {
                // An empty KOT prints nothing and returns an error code.
                if (orderLineItems.Count > 0)
                {
                    byte[] printData = GetPrintData(tableNo, location_name, userId, is_table_used, parcel_customer_name, waiter_name, orderLineItems);
                    // Location routing matches location_name exactly, and any other name prints no
                    // location ticket. A printer whose configured address equals the literal
                    // compared below is skipped.
                    if (waiteKOT)
                    {
                        if (location_name.Equals("Common Hall"))
                        {
                            if (!CommonHallPrinterIP.Equals("192.168.0.1"))
                            {
                                TcpPrint(CommonHallPrinterIP, printData);
                            }
                        }
                        else if (location_name.Equals("AC Hall"))
                        {
                            if (!ACHallPrinterIP.Equals("192.168.0.1"))
                            {
                                TcpPrint(ACHallPrinterIP, printData);
                            }
                        }
                        else if (location_name.Equals("Parcel"))
                        {
                            if (!ParcelPrinterIP.Equals("192.168.0.1"))
                            {
                                TcpPrint(ParcelPrinterIP, printData);
                            }
                        }
                    }

                    // Each category ticket is built from its own list, so it shows only that
                    // category's items under the same header.
                    if (categoryWisePrint)
                    {
                        if (orderLineItems_catone.Count > 0)
                        {
                            if (!CategoryOnePrinterIP.Equals("192.168.0.1"))
                            {
                                byte[] catonePrintData = GetPrintData(tableNo, location_name, userId, is_table_used, parcel_customer_name, waiter_name, orderLineItems_catone);
                                TcpPrint(CategoryOnePrinterIP, catonePrintData);
                                if (doubleKOT)
                                {
                                    TcpPrint(CategoryOnePrinterIP, catonePrintData);
                                }
                            }
                        }

                        if (orderLineItems_cattwo.Count > 0)
                        {
                            if (!CategoryTwoPrinterIP.Equals("192.168.0.1"))
                            {
                                byte[] cattwoPrintData = GetPrintData(tableNo, location_name, userId, is_table_used, parcel_customer_name, waiter_name, orderLineItems_cattwo);
                                TcpPrint(CategoryTwoPrinterIP, cattwoPrintData);
                                if (doubleKOT)
                                {
                                    TcpPrint(CategoryTwoPrinterIP, cattwoPrintData);
                                }
                            }
                        }

                        if (orderLineItems_catthree.Count > 0)
                        {
                            if (!CategoryThreePrinterIP.Equals("192.168.0.1"))
                            {
                                byte[] catthreePrintData = GetPrintData(tableNo, location_name, userId, is_table_used, parcel_customer_name, waiter_name, orderLineItems_catthree);
                                TcpPrint(CategoryThreePrinterIP, catthreePrintData);
                                if (doubleKOT)
                                {
                                    TcpPrint(CategoryThreePrinterIP, catthreePrintData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without category routing, the full order goes to the category one
                        // printer, once or twice according to doubleKOT, with no address check.
                        TcpPrint(CategoryOnePrinterIP, printData);
                        if (doubleKOT)
                        {
                            TcpPrint(CategoryOnePrinterIP, printData);
                        }
                    }
                    return APIReponse.buildJSONReponse(200, "Kot printed successfully", orderLineItems);
                }
                else
                {
                    return APIReponse.buildJSONReponse(500, "There are no data to print for this kot request", null);
                }
            }
            catch (Exception e)
            {
                // On any print failure, the fetched items are passed to
                // updatePrintKotStatusForItems before the error reply.
                getRestaurantCommand().updatePrintKotStatusForItems(orderLineItems);
                return APIReponse.buildJSONReponse(500, "Error while printing kot. Reason:" + e.Message, null);
            }
        }


        /// <summary>
        /// Lists waiters from RestaurantService under the waiters key.
        /// </summary>
        [HttpGet]
        public JObject getWaiters()
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }
            Dictionary<string, object> response = new Dictionary<string, object>();
            response.Add("waiters", getRetaurantService().getWaiters());
            return APIReponse.buildJSONReponse(200, "Waiter list", response);
        }


        /// <summary>
        /// Passes the table and the transactionNos string unchanged to RestaurantService. The reply
        /// reports isPrinted_status_updated, and false yields a 500 code with no data.
        /// </summary>
        [HttpGet]
        public JObject updateKotItemsForTable(string id, string transactionNos)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }
            bool isItemUpdated = false;
            isItemUpdated = getRetaurantService().updateKotItemsForTable(id, transactionNos);
            Dictionary<string, object> response = new Dictionary<string, object>();
            response.Add("isPrinted_status_updated", isItemUpdated);
            if (isItemUpdated)
            {
                return APIReponse.buildJSONReponse(200, "table kot items printed", response);
            }
            else
            {
                return APIReponse.buildJSONReponse(500, "table kot items not printed", null);
            }
        }

        /// <summary>
        /// Removes the item with transaction number id. If its KOT was never printed, the row is
        /// simply deleted. If it was, a cancellation slip is printed first and the row is deleted
        /// only after printing succeeds, so a printer failure leaves the item in place and returns
        /// the exception message. An unknown id gives a null item, no deletion and a failure reply.
        /// </summary>
        [HttpGet]
        public JObject removeItemFromTable(int id, string table_no, string location_name, bool is_kot_printed)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }
            string tableNo = table_no;
            string userId = getUserIdFromHeader();
            string CategoryOnePrinterIP = ConfigurationManager.ConnectionStrings["CATEGORY_ONE_PRINTER_IP_ADDRESS"].ConnectionString;
            string CategoryTwoPrinterIP = ConfigurationManager.ConnectionStrings["CATEGORY_TWO_PRINTER_IP_ADDRESS"].ConnectionString;
            string CategoryThreePrinterIP = ConfigurationManager.ConnectionStrings["CATEGORY_THREE_PRINTER_IP_ADDRESS"].ConnectionString;
            string categoryWisePrint_string = ConfigurationManager.ConnectionStrings["categoryWisePrint"].ConnectionString;

            bool categoryWisePrint = Boolean.Parse(categoryWisePrint_string);
            OrderLineItem orderLineItemToDelete = getRestaurantCommand().getItemFromTableByTransactionNo(id);
            bool isItemDeleted = false;
            try
            {
                Dictionary<string, object> response = new Dictionary<string, object>();
                response.Add("item_detail", orderLineItemToDelete);
                if (orderLineItemToDelete != null)
                {
                    if (is_kot_printed == false)
                    {
                        isItemDeleted = getRestaurantCommand().removeItemFromTableByTransactionNo(id, userId);
                    }
                    else
                    {
                        byte[] printData = GetCancelKOTPrintData(tableNo, location_name, userId, orderLineItemToDelete);

                        // subcategory_no picks the printer: 1, 2 or 3 select the matching category
                        // printer, and any other value prints nothing but still deletes the item.
                        if (categoryWisePrint)
                        {
                            if (orderLineItemToDelete.subcategory_no == 1)
                            {
                                TcpPrint(CategoryOnePrinterIP, printData);
                            }
                            else if (orderLineItemToDelete.subcategory_no == 2)
                            {
                                TcpPrint(CategoryTwoPrinterIP, printData);
                            }
                            else if (orderLineItemToDelete.subcategory_no == 3)
                            {
                                TcpPrint(CategoryThreePrinterIP, printData);
                            }
                        }
                        else
                        {
                            // Without category routing, every cancellation slip goes to the
                            // category one printer.
                            TcpPrint(CategoryOnePrinterIP, printData);
                        }

                        isItemDeleted = getRestaurantCommand().removeItemFromTableByTransactionNo(id, userId);
                    }
                }
                response.Add("item_removed", isItemDeleted);
                if (isItemDeleted)
                {
                    return APIReponse.buildJSONReponse(200, "Item remove from table", response);
                }
                else
                {
                    return APIReponse.buildJSONReponse(500, "Item not remove from table", null);
                }
            }
            catch (Exception e)
            {
                return APIReponse.buildJSONReponse(500, "Item not remove from table. Reason:" + e.Message, null);
            }
        }

        

        /// <summary>
        /// Passes the posted item to RestaurantCommand, which decides which fields change; a false
        /// result gives a 500 code.
        /// </summary>
        [HttpPost]
        public JObject changeItemQuantity(OrderLineItem orderLineItem)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }
            bool isUpdated = false;
            isUpdated = getRestaurantCommand().updateItemInTableOrder(orderLineItem);
            Dictionary<string, object> response = new Dictionary<string, object>();
            response.Add("is_quantity_updated", isUpdated);
            if (isUpdated)
            {
                return APIReponse.buildJSONReponse(200, "Item quantity updated", response);
            }
            else
            {
                return APIReponse.buildJSONReponse(500, "Item quantity not updated", null);
            }

        }

        /// <summary>
        /// Changes the KOT print status of transaction id through RestaurantCommand; unlike the
        /// other table actions, it runs without the user_id check.
        /// </summary>
        [HttpGet]
        public JObject changeItemPrintStatus(int id)
        {
            bool isUpdated = getRestaurantCommand().changeItemPrintKOTStatusByTransactionNo(id);
            if (isUpdated)
            {
                Dictionary<string, object> response = new Dictionary<string, object>();
                response.Add("item_print_status_changed", isUpdated);
                return APIReponse.buildJSONReponse(200, "Item print status changed", response);
            }
            else
            {
                return APIReponse.buildJSONReponse(500, "Item print status not changed", null);
            }
        }
    }

}
