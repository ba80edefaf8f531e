/*
 * Builds the country list by decoding the embedded CountryList resource as UTF-8 JSON and
 * deserializing it, so each call returns a new list.
 */
using Telvonex.SearchAgents.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace Telvonex.SearchAgents.Filters
{
    public class CountryList
    {
        public static List<Country> GetList()
        {
            return JsonConvert.DeserializeObject<List<Country>>(Encoding.UTF8.GetString(Resources.CountryList));
        }
    }
}
