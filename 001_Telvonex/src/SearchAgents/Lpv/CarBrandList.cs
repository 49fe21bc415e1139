/*
 * Supplies the fixed set of vehicle brands offered by the license plate Brand filter, each keyed
 * by a Guid derived from its name. GetId hashes "Car brand" plus the name with MD5, so a brand
 * gets the same id on every call with the same default encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Telvonex.SearchAgents.Lpv
{
    public class CarBrandList
    {
        public static Dictionary<Guid, string> GetList()
        {
            // ToDictionary throws on a repeated key, so every name in this list must stay unique.
            return new List<string>()
                {
                    "Acura", "Alfa Romeo", "Audi", "Baz", "Bigbus", "BMW", "Bogdan", "Cadillac", "Chery", "Chevrolet", "Chrysler", "Citroen", "Dacia", "Daewoo", "Daf", "Daihatsu", "Dodge", "Faw", "Fiat", "Ford", "Gaz", "Geely", "Great Wall", "Honda", "Hummer", "Hyundai", "I-Van", "Infiniti", "Isuzu", "Iveco", "Izh", "Jac", "Jaguar", "Jeep", "Kamaz", "Kia", "Kraz", "Lancia", "Land Rover", "Ldv", "Lexus", "Man", "Maserati", "Mazda", "Maz", "Mercedes-Benz", "Mini", "Mitsubishi", "Nissan", "Opel", "Paz", "Peugeot", "Piaggio", "Porsche", "Ravon", "Renault", "Scania", "Seat", "Skoda", "Smart", "Ssang Yong", "Subaru", "Suzuki", "Tata", "Tesla", "Toyota", "Uaz", "Vaz", "Volkswagen", "Volvo", "Zaz", "Zil"
                }.ToDictionary(b => GetId(b), b => b);
        }

        private static Guid GetId(string inputString)
        {
            // The prefix and name are joined with no separator, so "Audi" is hashed as "Car
            // brandAudi".
            string stringToHash = $"Car brand{inputString}";
            var md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            byte[] arrayToHash = Encoding.Default.GetBytes(stringToHash);
            var resultId = new Guid(md5CryptoServiceProvider.ComputeHash(arrayToHash));
            return resultId;
        }
    }
}
