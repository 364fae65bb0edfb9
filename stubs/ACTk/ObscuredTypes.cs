// Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): values kept xor-ed with a random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        readonly int key, hidden;
        ObscuredInt(int value) { key = Random.Shared.Next(); hidden = value ^ key; }
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt o) => o.hidden ^ o.key;
        public override string ToString() => ((int)this).ToString();
    }

    public struct ObscuredLong
    {
        readonly long key, hidden;
        ObscuredLong(long value) { key = Random.Shared.NextInt64(); hidden = value ^ key; }
        public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
        public static implicit operator long(ObscuredLong o) => o.hidden ^ o.key;
        public override string ToString() => ((long)this).ToString();
    }
}
