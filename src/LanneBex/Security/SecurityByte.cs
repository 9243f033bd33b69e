/*
 * Stores one byte in a scrambled int form under a new random key on each write. A checksum built
 * from the key and the stored int is recomputed on each read, which calls Application.Quit when
 * the two differ.
 */
namespace LanneBex.Security
{
    /// <summary>
    /// Tamper-checked byte, kept in the same int form as SecurityInt32.
    /// </summary>
    public class SecurityByte
    {
        int _key;
        int _checksum;
        int _value;

        public SecurityByte(byte val)
        {
            Value = val;
        }

        public byte Value
        {
            get
            {
                var c = _key * _value ^ _key;
                if (_checksum != c)
                {
                    UnityEngine.Application.Quit();
                }
                return (byte)~(int.MaxValue - _value ^ _key);
            }
            set
            {
                // Each write resets the shared UnityEngine.Random for all other code that draws
                // from it.
                UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
                _key = UnityEngine.Random.Range(0, int.MaxValue);
                _value = (~(int.MaxValue - value) ^ _key);
                _checksum = _key * _value ^ _key;
            }
        }
    }
}
