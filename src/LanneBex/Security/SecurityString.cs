namespace LanneBex.Security
{
    /// <summary>
    /// Tamper-checked string: each char is XORed with a random key and the checksum covers the
    /// stored chars; a mismatch on read quits the app. A null string stays null.
    /// </summary>
    public class SecurityString
    {
        int _key;
        int _checksum;
        string _value;

        public SecurityString(string val)
        {
            Value = val;
        }

        public string Value
        {
            get
            {
                var c = _key * Sum(_value) ^ _key;
                if (_checksum != c)
                {
                    UnityEngine.Application.Quit();
                }
                return Encode(_value, _key);
            }
            set
            {
                UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
                _key = UnityEngine.Random.Range(0, int.MaxValue);
                _value = Encode(value, _key);
                _checksum = _key * Sum(_value) ^ _key;
            }
        }

        // XOR with the key's low 16 bits; applying it twice gives the text back.
        static string Encode(string text, int key)
        {
            if (text == null)
                return null;

            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)(chars[i] ^ (key & 0xFFFF));
            }
            return new string(chars);
        }

        static int Sum(string text)
        {
            int sum = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    sum = sum * 31 + text[i];
                }
            }
            return sum;
        }
    }
}
