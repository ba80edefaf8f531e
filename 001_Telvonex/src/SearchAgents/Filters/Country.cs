/*
 * Holds a country code and display name, which Json.NET reads and writes under the names Code and
 * Name. The Id is derived by hashing a string built from the code alone, so two countries with the
 * same code get the same Id whatever their names.
 */
using Telvonex.OptimizerCommon.Util;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Telvonex.SearchAgents.Filters
{
    [Localizable(false)]
    public class Country
    {
        public Country(string code, string name)
        {
            Code = code;
            Name = name;
            // GenerateId reads Code, so it has to run after Code is assigned.
            GenerateId();
        }

        [JsonProperty("Code")]
        public string Code { get; private set; }

        [JsonProperty("Name")]
        public string Name { get; private set; }

        public Guid Id { get; private set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // For example, name Finland and code FI give "Finland (FI)".
            return Name + " (" + Code + ")";
        }

        private void GenerateId()
        {
            // For example, code FI is hashed as "Country:FI".
            string stringId = "Country:" + Code;
            Id = HashUtil.GetGuid(stringId);
        }
    }
}
