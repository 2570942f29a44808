// Stand-in for the anti-cheat kit's obscured value types (CodeStage.AntiCheat.ObscuredTypes).
// This is a plain stand-in written from the game's calls, not that product's code.
// The values are kept as they are (nothing is hidden in memory); the structs only behave like
// the int and float they wrap.

using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        private int mValue;

        public ObscuredInt(int value)
        {
            mValue = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.mValue;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.mValue + 1);
        }
    }

    [Serializable]
    public struct ObscuredFloat
    {
        private float mValue;

        public ObscuredFloat(float value)
        {
            mValue = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.mValue;
        }
    }
}
