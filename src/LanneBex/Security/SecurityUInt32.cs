namespace LanneBex.Security
{
    /// <summary>
    /// Tamper-checked uint, the same scheme as SecurityInt32: the stored form is XORed with a
    /// random key and guarded by a checksum; a mismatch on read quits the app.
    /// </summary>
    public class SecurityUInt32
    {
        uint _key;
        uint _checksum;
        uint _value;

        public SecurityUInt32(uint val)
        {
            Value = val;
        }

        public uint Value
        {
            get
            {
                var c = _key * _value ^ _key;
                if (_checksum != c)
                {
                    UnityEngine.Application.Quit();
                }
                return ~(uint.MaxValue - _value ^ _key);
            }
            set
            {
                UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
                _key = (uint)UnityEngine.Random.Range(0, int.MaxValue);
                _value = (~(uint.MaxValue - value) ^ _key);
                _checksum = _key * _value ^ _key;
            }
        }
    }
}
