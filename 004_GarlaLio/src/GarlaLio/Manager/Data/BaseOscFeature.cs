/*
 * Models an OSC feature with a type, a settable status and names, and gives it an integer Id
 * derived from a hash string. Equality and hashing use that Id, and subclasses supply the names.
 */
using System;
using System.Security.Cryptography;
using Telvonex.LoggerRegistryConfig;

namespace GarlaLio.Manager.Data
{
    internal enum OscFeatureStatus
    {
        Enabled,
        Disabled,
        Undetermined,
    }

    internal enum OscFeatureType
    {
        PreInstalled,
        Optimizer,
        User,
    }

    internal class BaseOscFeature
    {
        public OscFeatureType Type { get; protected set; }
        public OscFeatureStatus Status { get; set; }
        public virtual string Name { get; protected set; }
        public virtual string NiceName { get; protected set; }

        public int Id
        {
            get
            {
                // The Id is the first four bytes of the MD5 digest of GetHashString's
                // Encoding.Default bytes. Features with the same hash string therefore share an Id
                // and compare equal.
                var md5 = new MD5CryptoServiceProvider();
                var bytes = System.Text.Encoding.Default.GetBytes(GetHashString());
                return BitConverter.ToInt32(md5.ComputeHash(bytes), 0);
            }
        }

        public bool Equals(BaseOscFeature other)
        {
            return other?.Id == Id;
        }

        public override bool Equals(object obj)
        {
            Log.Debug("{0} == {1} ? {2}", Id, (obj as BaseOscFeature)?.Id, (obj as BaseOscFeature)?.Id == Id);
            return obj is BaseOscFeature other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Int32.GetHashCode returns the value itself, so hashing follows the Id just as Equals
            // does.
            return 2108858624 + Id.GetHashCode();
        }

        protected virtual string GetHashString()
        {
            return Name;
        }
    }
}
