using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.SearchAgents.Filters
{
    [Localizable(false)]
    public class CarBrandList
    {
        private static readonly string[] brands =
        {
            "Alfa Romeo", "Audi", "BMW", "Citroen", "Dacia", "Fiat", "Ford", "Honda", "Hyundai", "Jaguar",
            "Jeep", "Kia", "Land Rover", "Lexus", "Mazda", "Mercedes-Benz", "Mini", "Mitsubishi", "Nissan",
            "Opel", "Peugeot", "Porsche", "Renault", "Seat", "Skoda", "Subaru", "Suzuki", "Tesla", "Toyota",
            "Volkswagen", "Volvo"
        };

        /// <summary>
        /// The Id of a brand depends on its name only, so it is the same on every load.
        /// </summary>
        public static Dictionary<Guid, string> GetList()
        {
            var list = new Dictionary<Guid, string>();
            foreach (var brand in brands)
            {
                list.Add(HashUtil.GetGuid("CarBrand:" + brand), brand);
            }
            return list;
        }
    }
}
