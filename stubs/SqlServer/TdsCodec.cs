// Stand-in for SQL Server: TDS tokens, data types and RPC parameters.
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A result column: its name and the TDS type chosen from the .NET type MariaDB gives.</summary>
    public class TdsColumn
    {
        public readonly string Name;
        public readonly byte Type;
        public readonly int MaxLength;
        public readonly byte Scale;

        public TdsColumn(string name, Type type, int scale)
        {
            Name = name;
            Scale = (byte)Math.Min(Math.Max(scale, 0), 38);
            // Result types here follow only the .NET type of each value: strings and any unmapped
            // type go out as nvarchar(max), and every date as datetime, unlike SQL Server, which
            // describes each column by its declared type and length.
            if (type == typeof(bool)) { Type = 0x68; MaxLength = 1; }
            else if (type == typeof(byte)) { Type = 0x26; MaxLength = 1; }
            else if (type == typeof(short) || type == typeof(sbyte)) { Type = 0x26; MaxLength = 2; }
            else if (type == typeof(int) || type == typeof(ushort)) { Type = 0x26; MaxLength = 4; }
            else if (type == typeof(long) || type == typeof(uint) || type == typeof(ulong)) { Type = 0x26; MaxLength = 8; }
            else if (type == typeof(decimal)) { Type = 0x6A; MaxLength = 17; }
            else if (type == typeof(float)) { Type = 0x6D; MaxLength = 4; }
            else if (type == typeof(double)) { Type = 0x6D; MaxLength = 8; }
            else if (type == typeof(DateTime) || type == typeof(DateOnly)) { Type = 0x6F; MaxLength = 8; }
            else if (type == typeof(byte[])) { Type = 0xA5; MaxLength = 0xFFFF; }
            else if (type == typeof(Guid)) { Type = 0x24; MaxLength = 16; }
            else { Type = 0xE7; MaxLength = 0xFFFF; }
        }
    }

    /// <summary>A parameter of an RPC request, with its TYPE_INFO kept for the return value.</summary>
    public class RpcParameter
    {
        public string Name;
        public bool IsOutput;
        public byte Type;
        public int MaxLength;
        public byte Scale;
        public byte[] TypeInfo;
        public object Value;
    }

    public class TdsWriter
    {
        static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// Every nvarchar column carries this one fixed collation, unlike SQL Server, which sends
        /// each column's own collation.
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream buffer = new MemoryStream();

        public int Length { get { return (int)buffer.Length; } }
        public byte[] ToArray() { return buffer.ToArray(); }

        public void Byte(byte b) { buffer.WriteByte(b); }
        public void Bytes(byte[] b) { buffer.Write(b, 0, b.Length); }
        public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }

        public void BVarChar(string s)
        {
            Byte((byte)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void UsVarChar(string s)
        {
            UShort((ushort)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void Done(ushort token, ushort status, ushort command, long rows)
        {
            Byte((byte)token);
            UShort(status);
            UShort(command);
            Long(rows);
        }

        /// <summary>A procedure's return status, always 0: MariaDB procedures return none.</summary>
        public void ReturnStatus()
        {
            Byte(0x79);
            Int(0);
        }

        /// <summary>An output parameter's value, in the type the client declared for it.</summary>
        public void ReturnValue(int ordinal, RpcParameter p, object value)
        {
            Byte(0xAC);
            UShort((ushort)ordinal);
            BVarChar(p.Name);
            Byte(0x01);
            Int(0);
            UShort(0x01);
            Bytes(p.TypeInfo);
            Value(p.Type, p.MaxLength, p.Scale, value);
        }

        public void Error(int number, byte severity, string message)
        {
            var e = new TdsWriter();
            e.Int(number);
            e.Byte(1);
            e.Byte(severity);
            e.UsVarChar(message);
            e.BVarChar("127.0.0.1");
            e.BVarChar("");
            e.Int(1);
            Byte(0xAA);
            UShort((ushort)e.Length);
            Bytes(e.ToArray());
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            bool text = type == 1 || type == 2 || type == 4;
            int newLength = text ? newValue.Length / 2 : newValue.Length, oldLength = text ? oldValue.Length / 2 : oldValue.Length;
            Byte(0xE3);
            UShort((ushort)(3 + newValue.Length + oldValue.Length));
            Byte(type);
            Byte((byte)newLength);
            Bytes(newValue);
            Byte((byte)oldLength);
            Bytes(oldValue);
        }

        public void ColumnMetadata(TdsColumn[] columns)
        {
            Byte(0x81);
            UShort((ushort)columns.Length);
            foreach (TdsColumn c in columns)
            {
                // Every column is sent with user type 0 and the nullable flag set, whatever the
                // table declares, unlike SQL Server.
                Int(0);
                UShort(0x0001);
                TypeInfo(c.Type, c.MaxLength, c.Scale);
                BVarChar(c.Name);
            }
        }

        void TypeInfo(byte type, int maxLength, byte scale)
        {
            Byte(type);
            if (type == 0xE7 || type == 0xA5)
            {
                UShort((ushort)maxLength);
                if (type == 0xE7)
                    Bytes(Collation);
            }
            else
            {
                Byte((byte)maxLength);
                if (type == 0x6A)
                {
                    // Decimal columns always claim precision 38 here, where SQL Server sends the
                    // column's declared precision.
                    Byte(38);
                    Byte(scale);
                }
            }
        }

        public void Row(TdsColumn[] columns, object[] values)
        {
            Byte(0xD1);
            for (int i = 0; i < columns.Length; i++)
                Value(columns[i].Type, columns[i].MaxLength, columns[i].Scale, values[i]);
        }

        /// <summary>Writes a value in the given TDS type (the nullable types and the ones SqlClient sends).</summary>
        public void Value(byte type, int maxLength, byte scale, object value)
        {
            bool plp = maxLength == 0xFFFF || type == 0xF1;
            if (value == null)
            {
                if (plp) Long(-1);
                else if (type == 0xE7 || type == 0xA5 || type == 0xA7 || type == 0xEF || type == 0xAD || type == 0xAF) UShort(0xFFFF);
                else if (type == 0x63 || type == 0x23 || type == 0x22) Int(-1);
                else Byte(0);
                return;
            }
            switch (type)
            {
                case 0x26:
                    Byte((byte)maxLength);
                    long n = Convert.ToInt64(value);
                    if (maxLength == 1) Byte((byte)n);
                    else if (maxLength == 2) UShort((ushort)(short)n);
                    else if (maxLength == 4) Int((int)n);
                    else Long(n);
                    return;
                case 0x68:
                    Byte(1);
                    Byte((byte)(Convert.ToBoolean(value) ? 1 : 0));
                    return;
                case 0x6A:
                case 0x6C:
                    Decimal(Convert.ToDecimal(value), scale);
                    return;
                case 0x6D:
                    Byte((byte)maxLength);
                    if (maxLength == 4) Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                    else Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    return;
                case 0x6E:
                    Byte(8);
                    long money = (long)(Convert.ToDecimal(value) * 10000m);
                    Int((int)(money >> 32));
                    Int((int)money);
                    return;
                case 0x6F:
                    DateTime dt = value is DateOnly d ? d.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(value);
                    int days = (dt.Date - BaseDate).Days;
                    long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    Byte(8);
                    Int(days);
                    Int((int)ticks);
                    return;
                case 0x24:
                    Byte(16);
                    Bytes(value is Guid g ? g.ToByteArray() : Guid.Parse(value.ToString()).ToByteArray());
                    return;
            }
            byte[] data = value as byte[] ?? (type == 0xA7 || type == 0xAF || type == 0x23
                ? Encoding.Latin1.GetBytes(Text(value)) : Encoding.Unicode.GetBytes(Text(value)));
            if (plp)
            {
                Long(data.Length);
                if (data.Length > 0)
                {
                    Int(data.Length);
                    Bytes(data);
                }
                Int(0);
            }
            else if (type == 0x63 || type == 0x23 || type == 0x22)
            {
                Int(data.Length);
                Bytes(data);
            }
            else
            {
                UShort((ushort)data.Length);
                Bytes(data);
            }
        }

        static string Text(object value)
        {
            if (value is DateTime dt)
                return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        void Decimal(decimal value, byte scale)
        {
            int[] bits = decimal.GetBits(value);
            int valueScale = (bits[3] >> 16) & 0xFF;
            var unscaled = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
            if (valueScale < scale)
                unscaled *= BigInteger.Pow(10, scale - valueScale);
            else if (valueScale > scale)
                unscaled = BigInteger.Divide(unscaled + BigInteger.Pow(10, valueScale - scale) / 2, BigInteger.Pow(10, valueScale - scale));
            Byte(17);
            Byte((byte)(value < 0 ? 0 : 1));
            var bytes = new byte[16];
            byte[] raw = unscaled.ToByteArray();
            Array.Copy(raw, bytes, Math.Min(raw.Length, 16));
            Bytes(bytes);
        }
    }

    public class TdsReader
    {
        static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        readonly byte[] m;
        public int Position;

        public TdsReader(byte[] message, int position)
        {
            m = message;
            Position = position;
        }

        public byte Byte() { return m[Position++]; }
        public int UShort() { Position += 2; return BitConverter.ToUInt16(m, Position - 2); }
        public int Int() { Position += 4; return BitConverter.ToInt32(m, Position - 4); }
        public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(m, Position, b, 0, n); Position += n; return b; }
        public string Unicode(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }

        public RpcParameter Parameter()
        {
            var p = new RpcParameter();
            p.Name = Unicode(Byte());
            p.IsOutput = (Byte() & 0x01) != 0;
            int start = Position;
            p.Type = Byte();
            switch (p.Type)
            {
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    p.MaxLength = UShort();
                    if (p.Type == 0xE7 || p.Type == 0xEF || p.Type == 0xA7 || p.Type == 0xAF)
                        Position += 5;
                    break;
                case 0x63: case 0x23: case 0x22:
                    p.MaxLength = Int();
                    if (p.Type != 0x22)
                        Position += 5;
                    break;
                case 0xF1:
                    // An xml parameter bound to a schema collection is refused here, while SQL
                    // Server accepts it.
                    if (Byte() != 0)
                        throw new NotSupportedException("xml schema collections");
                    p.MaxLength = 0xFFFF;
                    break;
                case 0x6A: case 0x6C:
                    p.MaxLength = Byte();
                    Byte();
                    p.Scale = Byte();
                    break;
                // Time and datetimeoffset parameters get their type info parsed, but ReadValue has
                // no case for them, so their values throw NotSupportedException here; SQL Server
                // accepts both types.
                case 0x29: case 0x2A: case 0x2B:
                    p.Scale = Byte();
                    break;
                case 0x28:
                    break;
                case 0x30: p.MaxLength = 1; p.Type = 0x26; break;
                case 0x34: p.MaxLength = 2; p.Type = 0x26; break;
                case 0x38: p.MaxLength = 4; p.Type = 0x26; break;
                case 0x7F: p.MaxLength = 8; p.Type = 0x26; break;
                default:
                    p.MaxLength = Byte();
                    break;
            }
            p.TypeInfo = new byte[Position - start];
            Array.Copy(m, start, p.TypeInfo, 0, p.TypeInfo.Length);
            bool fixedType = m[start] == 0x30 || m[start] == 0x34 || m[start] == 0x38 || m[start] == 0x7F;
            p.Value = ReadValue(p, fixedType);
            return p;
        }

        object ReadValue(RpcParameter p, bool fixedType)
        {
            byte[] data;
            if (p.MaxLength == 0xFFFF && (p.Type == 0xE7 || p.Type == 0xA7 || p.Type == 0xA5) || p.Type == 0xF1)
            {
                long total = BitConverter.ToInt64(m, Position);
                Position += 8;
                if (total == -1)
                    return null;
                var chunks = new MemoryStream();
                for (int n = Int(); n > 0; n = Int())
                    chunks.Write(Bytes(n), 0, n);
                data = chunks.ToArray();
            }
            else if (p.Type == 0xE7 || p.Type == 0xEF || p.Type == 0xA7 || p.Type == 0xAF || p.Type == 0xA5 || p.Type == 0xAD)
            {
                int n = UShort();
                if (n == 0xFFFF)
                    return null;
                data = Bytes(n);
            }
            else if (p.Type == 0x63 || p.Type == 0x23 || p.Type == 0x22)
            {
                int n = Int();
                if (n == -1)
                    return null;
                data = Bytes(n);
            }
            else
            {
                int n = fixedType ? p.MaxLength : Byte();
                if (n == 0)
                    return null;
                data = Bytes(n);
            }

            switch (p.Type)
            {
                case 0xE7: case 0xEF: case 0x63:
                    return Encoding.Unicode.GetString(data);
                case 0xF1:
                    return Encoding.Unicode.GetString(data).TrimStart('\uFEFF');
                case 0xA7: case 0xAF: case 0x23:
                    return Encoding.Latin1.GetString(data);
                case 0xA5: case 0xAD: case 0x22:
                    return data;
                case 0x26:
                    return data.Length == 1 ? (object)data[0] : data.Length == 2 ? BitConverter.ToInt16(data, 0)
                        : data.Length == 4 ? BitConverter.ToInt32(data, 0) : (object)BitConverter.ToInt64(data, 0);
                case 0x68:
                    return data[0] != 0;
                case 0x6D:
                    return data.Length == 4 ? (double)BitConverter.ToSingle(data, 0) : BitConverter.ToDouble(data, 0);
                case 0x6E:
                    return data.Length == 4 ? BitConverter.ToInt32(data, 0) / 10000m
                        : (((long)BitConverter.ToInt32(data, 0) << 32) | BitConverter.ToUInt32(data, 4)) / 10000m;
                case 0x6A: case 0x6C:
                    var unscaled = new BigInteger(data.Skip(1).Concat(new byte[] { 0 }).ToArray());
                    decimal dec = (decimal)unscaled / (decimal)Math.Pow(10, p.Scale);
                    return data[0] == 0 ? -dec : dec;
                case 0x6F:
                    if (data.Length == 4)
                        return BaseDate.AddDays(BitConverter.ToUInt16(data, 0)).AddMinutes(BitConverter.ToUInt16(data, 2));
                    return BaseDate.AddDays(BitConverter.ToInt32(data, 0)).AddTicks((long)(BitConverter.ToUInt32(data, 4) * (TimeSpan.TicksPerSecond / 300.0)));
                case 0x24:
                    return new Guid(data);
                case 0x28:
                    return new DateTime(1, 1, 1).AddDays(data[0] | (data[1] << 8) | (data[2] << 16));
                case 0x2A:
                    int timeLength = data.Length - 3;
                    long time = 0;
                    for (int i = timeLength - 1; i >= 0; i--)
                        time = (time << 8) | data[i];
                    int date = data[timeLength] | (data[timeLength + 1] << 8) | (data[timeLength + 2] << 16);
                    return new DateTime(1, 1, 1).AddDays(date).AddTicks(time * (long)Math.Pow(10, 7 - p.Scale));
            }
            // Any type without a case above ends here with NotSupportedException instead of being
            // read.
            throw new NotSupportedException("TDS type 0x" + p.Type.ToString("X2"));
        }
    }
}
