/*
 * Stores a float through its raw 32-bit pattern, scrambled under a new random key on each write. A
 * checksum is recomputed on each read, which calls Application.Quit when it no longer matches.
 */
namespace LanneBex.Security
{
    /// <summary>
    /// Tamper-checked float: its bits are kept in the same int form as SecurityInt32.
    /// </summary>
    public class SecurityFloat
    {
        int _key;
        int _checksum;
        int _value;

        public SecurityFloat(float val)
        {
            Value = val;
        }

        public float Value
        {
            get
            {
                var c = _key * _value ^ _key;
                if (_checksum != c)
                {
                    UnityEngine.Application.Quit();
                }
                return System.BitConverter.Int32BitsToSingle(~(int.MaxValue - _value ^ _key));
            }
            set
            {
                UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
                _key = UnityEngine.Random.Range(0, int.MaxValue);
                // Working on the bit pattern rather than a converted number keeps fractions, NaN
                // and infinities unchanged before scrambling.
                _value = (~(int.MaxValue - System.BitConverter.SingleToInt32Bits(value)) ^ _key);
                _checksum = _key * _value ^ _key;
            }
        }
    }
}
