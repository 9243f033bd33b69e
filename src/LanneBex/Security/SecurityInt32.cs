/*
 * Keeps an int only in keyed, transformed form with a checksum, drawing a new random key on each
 * write and quitting the application when a read finds the checksum changed.
 */
namespace LanneBex.Security
{
    public class SecurityInt32
    {
        int _key;
        int _checksum;
        int _value;

        public SecurityInt32(int val)
        {
            Value = val;
        }

        public int Value
        {
            get
            {
                // Same formula the setter stores; * binds tighter than ^, and overflow wraps.
                var c = _key * _value ^ _key;
                if (_checksum != c)
                {
                    UnityEngine.Application.Quit();
                }
                return ~(int.MaxValue - _value ^ _key);
            }
            set
            {
                UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
                _key = UnityEngine.Random.Range(0, int.MaxValue);
                _value = (~(int.MaxValue - value) ^ _key);
                _checksum = _key * _value ^ _key;
            }
        }
    }
}
