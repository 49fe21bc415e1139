/*
 * Holds a country code and display name, and derives a Guid Id from the code by hashing the text
 * Country: followed by Code with MD5, whose 16-byte result fills the Guid.
 */
using Newtonsoft.Json;
using System;

namespace Telvonex.SearchAgents
{
    public class Country
    {
        public Country(string code, string name)
        {
            Code = code;
            Name = name;
            // Id depends on Code alone, so two Country objects built with the same code, say DE
            // with different names, get the same Id on every run.
            GenerateId();
        }

        [JsonProperty(nameof(Code))]
        public string Code { get; private set; }
        [JsonProperty(nameof(Name))]
        public string Name { get; private set; }
        public Guid Id { get; private set; }

        public override string ToString()
        {
            return Name + $" ({Code})";
        }

        private void GenerateId()
        {
            string idString = $"Country:{Code}";
            using (System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                byte[] originalBytes = System.Text.ASCIIEncoding.Default.GetBytes(idString);
                byte[] encodedBytes = md5.ComputeHash(originalBytes);
                Id = new Guid(encodedBytes);
            }
        }
    }
}
