/*
 * Web API controller for a table-service app: it lists tables, menu items, tables in use and
 * SpInfo entries, records feedback and SpInfo changes, and gives the next KOT number for a table.
 * Every action except Authenticate first runs checkUserIdInHeader and stops with a 500 code and
 * "User is Disabled" when it fails. Reads go through RestaurantService and writes through
 * RestaurantCommand. Each helper call creates a fresh instance, so the actions share no state.
 * Every result is wrapped by APIReponse.buildJSONReponse with a numeric code, a message and an
 * optional payload.
 */
using Newtonsoft.Json.Linq;
using RBSApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI.WebControls;

namespace RBSApi.Controllers
{
    public class TableController : ApiController
    {

        /// <summary>
        /// Creates a new RestaurantService on each call. The service opens its own connection per
        /// query, so nothing is held between calls.
        /// </summary>
        private RestaurantService getRetaurantService()
        {
            return new RestaurantService();
        }

        /// <summary>
        /// Creates a new RestaurantCommand on each call, in the same way as the service helper
        /// above.
        /// </summary>
        private RestaurantCommand getRestaurantCommand()
        {
            return new RestaurantCommand();
        }

        /// <summary>
        /// Gate for the protected actions. It returns true when the request carries a "user_id"
        /// header and isUserEnabled accepts its first value. A missing header returns false without
        /// touching the database. If the header repeats, only the first value is checked.
        /// </summary>
        private Boolean checkUserIdInHeader()
        {
            var headers = Request.Headers;
            string user_id_header = "";
            if (headers.Contains("user_id"))
            {
                user_id_header = headers.GetValues("user_id").First();

                RestaurantService resSer = getRetaurantService();
                if (resSer.isUserEnabled(user_id_header))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Needs no user_id header. On a match, the posted User object is returned as the payload.
        /// A failed match, including a null id or password that the service turns into an empty
        /// string, returns code 500 with no payload.
        /// </summary>
        [HttpPost]
        public JObject Authenticate(User user)
        {
            RestaurantService restaurantService = getRetaurantService();
            if (restaurantService.authenticateUser(user) == true)
            {
                return APIReponse.buildJSONReponse(200, "Login Successfull", user);
            }

            return APIReponse.buildJSONReponse(500, "Login failed", null);
        }

        /// <summary>
        /// addNewFeedback returns the new customer number, and 0 is read as a failed save. The
        /// dictionary is built before the check but is sent only on success. For example, a return
        /// of 17 gives {"customer_no": 17} with code 200.
        /// </summary>
        [HttpPost]
        public JObject addFeedback(CustomerFeedback customerFeedback)
        {

            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }


            int customer_no = 0;
            RestaurantCommand restaurantCommand = getRestaurantCommand();
            customer_no = restaurantCommand.addNewFeedback(customerFeedback);
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("customer_no", customer_no);
            if (customer_no != 0)
            {
                return APIReponse.buildJSONReponse(200, "Thank you for your valuable feedback.", result);
            }

            return APIReponse.buildJSONReponse(500, "Unable to save feedback", null);
        }

        /// <summary>
        /// Returns every LocationTable row with its location, whether or not the table is in use.
        /// </summary>
        [HttpGet]
        public JObject Tables()
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantService restaurantService = getRetaurantService();
            return APIReponse.buildJSONReponse(200, "table list", restaurantService.getLocationTable());

        }

        /// <summary>
        /// Menu items and categories come from two separate service calls, each on its own
        /// connection. They arrive in one payload under "menu_items" and "menu_item_categories".
        /// </summary>
        [HttpGet]
        public JObject MenuItems()
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantService restaurantService = getRetaurantService();
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("menu_items", restaurantService.getMenuItems());
            result.Add("menu_item_categories", restaurantService.getMenuItemCategories());
            return APIReponse.buildJSONReponse(200, "menu item list", result);

        }


        /// <summary>
        /// Lists tables that have open rows in the active bill and KOT books, as selected by
        /// getUsedTableList.
        /// </summary>
        [HttpGet]
        public JObject UsedTables()
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantService restaurantService = getRetaurantService();
            return APIReponse.buildJSONReponse(200, "used table list", restaurantService.getUsedTableList());

        }


        /// <summary>
        /// Returns all SpInfoMaster entries as id and text pairs.
        /// </summary>
        [HttpGet]
        public JObject SpInfoList()
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantService restaurantService = getRetaurantService();
            return APIReponse.buildJSONReponse(200, "Special Info List", restaurantService.getSpInfoList());

        }


        /// <summary>
        /// The command's boolean result decides the code. The {"is_special_info_added": true}
        /// payload is sent only on success.
        /// </summary>
        [HttpPost]
        public JObject addSpecialInfo(SpInfo specialInfo)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantCommand restaurantCommand = getRestaurantCommand();
            bool is_sp_info_added = false;
            is_sp_info_added = restaurantCommand.addSpecialInfo(specialInfo);
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("is_special_info_added", is_sp_info_added);

            if (is_sp_info_added)
            {
                return APIReponse.buildJSONReponse(200, "SpecialInfo item added", result);
            }

            return APIReponse.buildJSONReponse(500, "SpecialInfo item not added", null);
        }

        /// <summary>
        /// Same flow as addSpecialInfo, but calls updateSpecialInfo and uses the "updated"
        /// messages.
        /// </summary>
        [HttpPost]
        public JObject updateSpecialInfo(SpInfo specialInfo)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantCommand restaurantCommand = getRestaurantCommand();
            bool is_sp_info_updated = false;
            is_sp_info_updated = restaurantCommand.updateSpecialInfo(specialInfo);
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("is_special_info_added", is_sp_info_updated);

            if (is_sp_info_updated)
            {
                return APIReponse.buildJSONReponse(200, "SpecialInfo item updated", result);
            }

            return APIReponse.buildJSONReponse(500, "SpecialInfo item not updated", null);
        }

        /// <summary>
        /// A GET action that passes the id unchanged, as a string, to deleteSpecialInfo. The
        /// "is_spinfo_deleted" payload is sent only on success.
        /// </summary>
        [HttpGet]
        public JObject removeSpecialInfo(string id)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantCommand restaurantCommand = getRestaurantCommand();
            bool is_sp_info_deleted = false;
            is_sp_info_deleted = restaurantCommand.deleteSpecialInfo(id);
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("is_spinfo_deleted", is_sp_info_deleted);

            if (is_sp_info_deleted)
            {
                return APIReponse.buildJSONReponse(200, "SpecialInfo item deleted", result);
            }

            return APIReponse.buildJSONReponse(500, "SpecialInfo item not deleted", null);
        }

        /// <summary>
        /// Reuses the KOT number already open for the table. Otherwise it takes one past the
        /// highest KOT number in the active books.
        /// </summary>
        [HttpGet]
        public JObject nextKOTNoForTable(string id)
        {
            if (!checkUserIdInHeader())
            {
                return APIReponse.buildJSONReponse(500, "User is Disabled", null);
            }

            RestaurantService restaurantService = getRetaurantService();

            int nextKOT = 0;
            nextKOT = restaurantService.getKotNoByTableNo(id);

            // getKotNoByTableNo returns 0 when the table has no open row. For example, if the
            // highest KOT number is 41, this table gets 42. With no rows at all, getMaxKotNo
            // returns 0 and the result is 1.
            if (nextKOT == 0)
            {
                nextKOT = restaurantService.getMaxKotNo();
                nextKOT++;
            }

            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("next_kot_no", nextKOT);
            return APIReponse.buildJSONReponse(200, "Next KOT No", result);

        }
    }
}
