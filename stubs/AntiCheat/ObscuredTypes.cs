// Replacement for CodeStage Anti-Cheat Toolkit's ObscuredTypes: values kept masked in memory and in PlayerPrefs.
using System;
using System.Text;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    // Random keys for the in-memory masks (a default value has key 0, so it reads as 0 / false / null).
    internal static class ObscuredKeys
    {
        internal static int NewIntKey()
        {
            int key;
            do { key = Random.Shared.Next(int.MinValue, int.MaxValue); } while (key == 0);
            return key;
        }

        internal static char NewCharKey()
        {
            return (char)Random.Shared.Next(1, char.MaxValue + 1);
        }
    }

    // An int kept XOR-masked with its own random key.
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private readonly int key;
        private readonly int masked;

        private ObscuredInt(int value)
        {
            key = ObscuredKeys.NewIntKey();
            masked = value ^ key;
        }

        private int Value { get { return masked ^ key; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }

        public override string ToString() { return Value.ToString(); }
        public string ToString(string format) { return Value.ToString(format); }

        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt other && Equals(other); }
        public override int GetHashCode() { return Value.GetHashCode(); }
    }

    // A bool kept masked as an ObscuredInt.
    [Serializable]
    public struct ObscuredBool
    {
        private readonly ObscuredInt masked;

        private ObscuredBool(bool value) { masked = value ? 1 : 0; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.masked != 0; }

        public override string ToString() { return ((bool)this).ToString(); }
    }

    // A string kept with every char XOR-masked with its own random key.
    [Serializable]
    public struct ObscuredString : IEquatable<ObscuredString>
    {
        private readonly char key;
        private readonly char[] masked; // null for a null string

        private ObscuredString(string value)
        {
            key = ObscuredKeys.NewCharKey();
            masked = value == null ? null : Mask(value.ToCharArray(), key);
        }

        private static char[] Mask(char[] chars, char key)
        {
            for (int i = 0; i < chars.Length; i++) chars[i] = (char)(chars[i] ^ key);
            return chars;
        }

        private string Value
        {
            get { return masked == null ? null : new string(Mask((char[])masked.Clone(), key)); }
        }

        public static implicit operator ObscuredString(string value) { return new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value.Value; }

        public override string ToString() { return Value; }

        public bool Equals(ObscuredString other) { return string.Equals(Value, other.Value, StringComparison.Ordinal); }
        public override bool Equals(object obj) { return obj is ObscuredString other && Equals(other); }
        public override int GetHashCode() { string v = Value; return v == null ? 0 : v.GetHashCode(); }
    }

    // Ints saved in UnityEngine.PlayerPrefs masked: under a derived key, as a string that is the
    // value's bytes XORed with a fixed project key and base64-encoded.
    public static class ObscuredPrefs
    {
        private static readonly byte[] ProjectKey = Encoding.UTF8.GetBytes("DriftRacing.ObscuredPrefs");

        private static byte[] Mask(byte[] bytes)
        {
            var result = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++) result[i] = (byte)(bytes[i] ^ ProjectKey[i % ProjectKey.Length]);
            return result;
        }

        private static string PrefsKey(string key)
        {
            return "ob_" + Convert.ToBase64String(Mask(Encoding.UTF8.GetBytes(key ?? string.Empty)));
        }

        // The saved int, or 0 when there is none (or it is not readable).
        public static int GetInt(string key)
        {
            string stored = UnityEngine.PlayerPrefs.GetString(PrefsKey(key));
            if (string.IsNullOrEmpty(stored)) return 0;
            try
            {
                byte[] bytes = Mask(Convert.FromBase64String(stored));
                return bytes.Length == 4 ? BitConverter.ToInt32(bytes, 0) : 0;
            }
            catch (FormatException)
            {
                return 0;
            }
        }

        public static void SetInt(string key, int value)
        {
            UnityEngine.PlayerPrefs.SetString(PrefsKey(key), Convert.ToBase64String(Mask(BitConverter.GetBytes(value))));
        }
    }
}
