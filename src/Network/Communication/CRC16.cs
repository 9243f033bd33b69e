namespace Network.Communication
{
    /// <summary>
    /// Check value appended to the FPV camera frames (LorvovanFPVClient). The algorithm is not in
    /// the sources; this is the common CRC-16/CCITT-FALSE: polynomial 0x1021, initial value 0xFFFF,
    /// no reflection, no final XOR ("123456789" gives 0x29B1). The Serializer writes it low byte first.
    /// </summary>
    public static class CRC16
    {
        public static ushort getCrc(byte[] data)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < data.Length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc = (ushort)(crc << 1);
                    }
                }
            }
            return crc;
        }
    }
}
