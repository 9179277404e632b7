/*
 * Wraps any result in one envelope with responseCode, responseMessage and responseContent keys,
 * returned as a Json.NET JObject.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;

namespace RBSApi.Models
{
    public class APIReponse
    {
        public static JObject buildJSONReponse(int responseCode, string reponseMessage, object data)
        {
            Dictionary<string, object> resJObj = new Dictionary<string, object>();
            resJObj.Add("responseCode", responseCode);
            resJObj.Add("responseMessage", reponseMessage);
            resJObj.Add("responseContent", data);

            // The envelope is serialized with JavaScriptSerializer and then parsed back, so the
            // content's property names and date format follow that serializer.
            var jsonstring = new JavaScriptSerializer().Serialize(resJObj);
            return JObject.Parse(jsonstring);
        }
    }
}
